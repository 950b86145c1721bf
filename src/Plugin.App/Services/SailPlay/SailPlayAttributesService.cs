/*
 * Builds the attribute set sent with an order to SailPlay, as an OrderAttributes object serialized
 * by Newtonsoft.Json. GetOrderAttributes picks a delivery or common branch by the order's runtime
 * type. It then fills each field from the order and from helper methods: PaymentMethod reduces the
 * payments to one kind label, GetExternalDiscount totals loyalty-related payments for closed
 * orders, and GetSourceValue reads the delivery origin. IOrderPaymentService supplies the discount
 * and points payment types and the counts used for the write-off and discount flags.
 */
using System;
using System.Linq;
using Plugin.App.Interfaces;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Serilog;

namespace Plugin.App.Services.SailPlay;

/// <summary>
/// JSON names are fixed by the attributes. Nullable members marked Ignore are left out of the
/// output when null, while the value-type members are always written, even at their default values.
/// </summary>
public class OrderAttributes
{
    [Newtonsoft.Json.JsonProperty("payment_method")]
    public string PaymentMethod { get; set; }

    [Newtonsoft.Json.JsonProperty("delivery_type")]
    public string DeliveryType { get; set; }

    [Newtonsoft.Json.JsonProperty("open_date_time")]
    public DateTime OpenDateTime { get; set; }

    [Newtonsoft.Json.JsonProperty("close_sate_time", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public DateTime? CloseDateTime { get; set; }

    [Newtonsoft.Json.JsonProperty("cashier_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public Guid? CashierId { get; set; }

    [Newtonsoft.Json.JsonProperty("waiter_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public Guid? WaiterId { get; set; }

    /// <summary>
    /// GetOrderAttributes never assigns this, so it stays null and is omitted from the JSON.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("before_total_points", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public int? BeforeTotalPoints { get; set; }
    
    [Newtonsoft.Json.JsonProperty("source", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public string Source { get; set; }

    [Newtonsoft.Json.JsonProperty("write_off")]
    public bool WriteOff { get; set; }

    [Newtonsoft.Json.JsonProperty("not_discount")]
    public bool NotDiscount { get; set; }

    [Newtonsoft.Json.JsonProperty("external_discount", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public decimal? ExternalDiscount { get; set; }
}

public sealed class SailPlayAttributesService : ISailPlayAttributesService
{
    private readonly ILogger _logger;
    private readonly IOrderPaymentService _paymentService;

    public SailPlayAttributesService(ILogger logger, IOrderPaymentService paymentService)
    {
        _logger = logger;
        _paymentService = paymentService;
    }

    public OrderAttributes GetOrderAttributes(IOrder order)
    {

        // Delivery orders get a service-type label and an origin source; any other IOrder falls
        // through to the common branch below.
        if (order is IDeliveryOrder deliveryOrder)
        {
            // DeliveryType falls back to "Delivery" when the order has no OrderType. WriteOff is
            // true when the points count is above zero, and NotDiscount is true when the discount
            // count is exactly zero.
            return new OrderAttributes()
            {
                PaymentMethod = PaymentMethod(deliveryOrder),
                DeliveryType = deliveryOrder.OrderType?.OrderServiceType.ToString() ?? "Delivery",
                OpenDateTime = deliveryOrder.OpenTime,
                CloseDateTime = deliveryOrder.CloseTime,
                CashierId = deliveryOrder.Cashier?.Id,
                WaiterId = deliveryOrder.Waiter?.Id,
                Source = GetSourceValue(deliveryOrder),
                WriteOff = _paymentService.GetPointsCount(deliveryOrder) > 0,
                NotDiscount = _paymentService.GetDiscountCount(deliveryOrder) == 0,
                ExternalDiscount = GetExternalDiscount(order)
            };
        }


        // Source stays null here and is therefore dropped from the JSON; DeliveryType is the fixed
        // label "Common".
        return new OrderAttributes()
        {
            PaymentMethod = PaymentMethod(order),
            DeliveryType = "Common",
            OpenDateTime = order.OpenTime,
            CloseDateTime = order.CloseTime,
            CashierId = order.Cashier?.Id,
            WaiterId = order.Waiter?.Id,
            Source = null,
            WriteOff = _paymentService.GetPointsCount(order) > 0,
            NotDiscount = _paymentService.GetDiscountCount(order) == 0,
            ExternalDiscount = GetExternalDiscount(order)
        };
    }

    /// <summary>
    /// Sums the payments carrying IikoCard51 or write-off additional data. For example, a 50 card
    /// payment plus a 30 write-off gives 80, and a closed order with neither kind gives 0.
    /// </summary>
    private decimal? GetExternalDiscount(IOrder order)
    {
        // Non-closed orders yield null, which removes external_discount from the serialized
        // output.
        if (order.Status != OrderStatus.Closed)
        {
            return null;
        }

        var discountSum = 0m;
        foreach (var paymentItem in order.Payments)
        {
            if (paymentItem.AdditionalData is IikoCard51PaymentItemAdditionalData)
            {
                discountSum += paymentItem.Sum;
            }

            if (paymentItem.AdditionalData is WriteoffPaymentItemAdditionalData)
            {
                discountSum += paymentItem.Sum;
            }
        }

        return discountSum;
    }

    /// <summary>
    /// Any exception while reading the origin is logged and turned into null, so attribute building
    /// carries on.
    /// </summary>
    private string GetSourceValue(IOrder order)
    {
        try
        {
            if (order is IDeliveryOrder deliveryOrder)
            {
                return deliveryOrder?.OriginName;
            }
        }
        catch(Exception e)
        {
            _logger.Error(e, "An error occurred while attempting to determine the value of the Premium attribute: {ErrorMessage}", e.Message);
        }

        return null;
    }

    /// <summary>
    /// Drops the discount and points payment types by Id, then counts the distinct PaymentTypeKind
    /// values among the remaining payments to choose one label.
    /// </summary>
    private string PaymentMethod(IOrder order)
    {
        try
        {
            var discountPaymentType = _paymentService.GetDiscountPaymentType();
            var pointsPaymentType = _paymentService.GetPointPaymentType();
            var groupPaymentKind = order.Payments.Where(item => item.Type.Id != discountPaymentType.Id)?
                .Where(item => item.Type.Id != pointsPaymentType.Id)?
                .GroupBy(item => item.Type.Kind)?
                .Select(item => item.Key);

            // Two cash payments plus a points payment leave one kind, Cash, giving "cash". Cash
            // plus a credit card gives two kinds and "combined". Only discount or points payments
            // give zero kinds and "none".
            var count = groupPaymentKind?.Count() ?? 0;

            if (count == 1)
            {
                switch (groupPaymentKind.First())
                {
                    case PaymentTypeKind.Unknown:
                        return "unknown";
                    case PaymentTypeKind.Cash:
                        return "cash";
                    case PaymentTypeKind.CardExternal:
                        return "card_offline";
                    case PaymentTypeKind.CreditCard:
                        return "credit";
                    case PaymentTypeKind.IikoCard:
                        return "writeoff";
                    case PaymentTypeKind.Voucher:
                        return "voucher";
                    case PaymentTypeKind.External:
                        return "external";
                    case PaymentTypeKind.SmartSale:
                        return "smart_sale";
                    case PaymentTypeKind.Sberbank:
                        return "sberbank";
                    case PaymentTypeKind.TRPOS:
                        return "trpos";
                    default:
                        return "unknown";
                }
            }
            
            if (count > 1)
            {
                return "combined";
            }

            return "none";
        }
        catch (Exception exception)
        {
            // Any exception is logged and reported as "none" rather than propagated to the caller.
            _logger.Error(exception, exception.Message);
            return "none";
        }
    }
}
