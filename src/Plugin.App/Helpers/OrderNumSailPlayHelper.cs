/*
 * Converts between the "Number / Id" order label built by GetOrderNum and the "№Number" form used
 * for display.
 */
using System;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.App.Helpers
{
    public class OrderNumSailPlayHelper
    {
        public static string PrettifyOrderNum(string orderNum, ILogger logger)
        {
            try
            {
                // Splits on the first " / " only, so "15 / abc" gives "№15"; a string without the
                // separator is kept whole, and a null input yields just "№".
                return $"№{orderNum?.Split(new []{" / "}, 2, StringSplitOptions.None)[0]}";
            }
            catch (Exception e)
            {
                logger.Warning(
                   messageTemplate: "Failed to get order number: {ErrorMessage}",
                   propertyValue: e.Message);
                return "Не удалось получить номер заказа.";
            }
        }

        public static string GetOrderNum(IOrder order)
        {
            if (order == null) throw new ArgumentNullException(nameof(order));
            return $"{order.Number} / {order.Id}";
        }
    }
}
