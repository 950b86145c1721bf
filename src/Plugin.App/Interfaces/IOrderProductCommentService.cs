using Clients.SailPlay.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис работы с комментариями к продукту в заказе
    /// </summary>
    public interface IOrderProductCommentService
    {
        /// <summary>
        /// Добавить в заказ продукт с комментарием о госте
        /// </summary>
        void AddCommentedProductToOrder(IOperationService operationService, IOrder order, UserData user);
    }
}
