using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис оплат заказа
    /// </summary>
    public interface IOrderPaymentService
    {
        /// <summary>
        /// Тип оплаты скидкой
        /// </summary>
        IPaymentType GetDiscountPaymentType();

        /// <summary>
        /// Тип оплаты баллами
        /// </summary>
        IPaymentType GetPointPaymentType();

        /// <summary>
        /// Сумма оплат баллами
        /// </summary>
        decimal GetPointsCount(IOrder order);

        /// <summary>
        /// Сумма оплат скидкой
        /// </summary>
        decimal GetDiscountCount(IOrder order);
    }
}
