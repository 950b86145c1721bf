using Clients.SailPlay.Models;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис бонусной программы SailPlay
    /// </summary>
    public interface ILoyaltySailPlayService
    {
        /// <summary>
        /// Отправить заказ покупкой, null если не удалось
        /// </summary>
        Response SendOrder(IOrder order);

        /// <summary>
        /// Удалить покупку заказа
        /// </summary>
        void DeleteOrder(IOrder order);
    }
}
