using Clients.SailPlay.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис работы с пользователем SailPlay в заказе
    /// </summary>
    public interface IOrderUserService
    {
        /// <summary>
        /// Привязать пользователя к заказу
        /// </summary>
        void AddUser(IOrder order, UserData user, IOperationService operationService);

        /// <summary>
        /// Текущие данные пользователя заказа, null если его нет
        /// </summary>
        UserData GetUserData(IOrder order);
    }
}
