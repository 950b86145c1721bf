using System;
using System.Linq;

namespace Plugin.App.Helpers
{
    using Resto.Front.Api;
    using Resto.Front.Api.Data.Orders;
    using Serilog;
    using Plugin.App.Interfaces;

    /// <summary>
    /// Provides methods for forming log messages.
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// Logs the applied discounts for a given order.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="operationService">The operation service used to retrieve the current order.</param>
        /// <param name="paymentService">The order payment service.</param>
        /// <param name="order">The order for which to log the applied discounts.</param>
        /// <param name="discount">The discount amount.</param>
        /// <param name="points">The points amount.</param>
        public static void LogAppliedDiscounts(
            ILogger logger,
            IOperationService operationService,
            IOrderPaymentService paymentService,
            IOrder order,
            decimal discount,
            decimal points)
        {
            order = operationService.GetOrderById(order.Id);
            var discountPaymentType = paymentService.GetDiscountPaymentType().Id;
            var pointsPaymentType = paymentService.GetPointPaymentType().Id;

            logger.Information(
                messageTemplate: "{OrderNum}:{OrderId} Discount payments: {@Payments}",
                order.Number,
                order.Id,
                from x in order.Payments where x.Type.Id == discountPaymentType || x.Type.Id == pointsPaymentType
                select $"{x.Type.Name} with sum {x.Sum}");

            if (discount > 0m)
                LogWarningDiscount(order, logger, discountPaymentType, "discount", discount);

            if (points > 0m)
                LogWarningDiscount(order, logger, pointsPaymentType, "points", points);
        }

        private static void LogWarningDiscount(IOrder order, ILogger logger, Guid paymentTypeId, string paymentName, decimal sum)
        {
            if (order.Payments.Any(x => x.Type.Id == paymentTypeId))
            {
                var realDiscount = order.Payments.First(x => x.Type.Id == paymentTypeId).Sum;
                if (realDiscount != sum)
                    logger.Warning(messageTemplate: "The actual amount of {DiscountName} [{RealSum}] differs from the requested [{Sum}]",
                        paymentName,
                        realDiscount,
                        sum);
            }
            else
                logger.Warning(
                    messageTemplate: "{DiscountName} payment type was not actually added to the order {Number}:{Id}",
                    paymentName,
                    order.Number,
                    order.Id);
        }
    }
}
