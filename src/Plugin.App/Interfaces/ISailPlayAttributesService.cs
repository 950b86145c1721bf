using Plugin.App.Services.SailPlay;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис атрибутов покупки
    /// </summary>
    public interface ISailPlayAttributesService
    {
        /// <summary>
        /// Атрибуты покупки по заказу
        /// </summary>
        OrderAttributes GetOrderAttributes(IOrder order);
    }
}
