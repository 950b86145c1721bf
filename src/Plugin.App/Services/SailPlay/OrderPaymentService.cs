/*
 * Finds the SailPlay discount and points payment types by name among the host's payment types and
 * totals an order's payments of each type. The type list is fetched again on every call.
 */
using System.Linq;
using Plugin.App.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;

namespace Plugin.App.Services.SailPlay;

/// <summary>
/// Сервис оплат заказа скидкой и баллами SailPlay
/// </summary>
public sealed class OrderPaymentService : IOrderPaymentService
{
    /// <summary>
    /// Название типа оплаты скидкой
    /// </summary>
    public const string DiscountPaymentTypeName = "SailPlayDiscount";

    /// <summary>
    /// Название типа оплаты баллами
    /// </summary>
    public const string PointsPaymentTypeName = "SailPlayPoints";

    private readonly IOperationService _operationService;

    public OrderPaymentService(IOperationService operationService)
    {
        _operationService = operationService;
    }

    public IPaymentType GetDiscountPaymentType() => GetPaymentType(DiscountPaymentTypeName);

    public IPaymentType GetPointPaymentType() => GetPaymentType(PointsPaymentTypeName);

    public decimal GetPointsCount(IOrder order) => GetSum(order, GetPointPaymentType());

    public decimal GetDiscountCount(IOrder order) => GetSum(order, GetDiscountPaymentType());

    /// <summary>
    /// The name match is exact and case-sensitive; the result is null when no such type exists.
    /// </summary>
    private IPaymentType GetPaymentType(string name) => _operationService.GetPaymentTypes().FirstOrDefault(item => item.Name == name);

    /// <summary>
    /// With a missing type, paymentType?.Id is null and no payment matches, so the sum is 0. Two
    /// points payments of 100 and 50 give 150.
    /// </summary>
    private static decimal GetSum(IOrder order, IPaymentType paymentType) => order.Payments.Where(item => item.Type.Id == paymentType?.Id).Sum(item => item.Sum);
}
