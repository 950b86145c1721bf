/*
 * Writes one log entry for every order update the notification service reports and ignores other
 * event types. The constructor builds the Rx pipeline and keeps its subscription, so entries keep
 * flowing until Dispose is called. Each entry joins order fields with a guest summary and a
 * payments summary. Both helpers turn any exception into an error text, so a failing lookup still
 * produces the log line instead of throwing out of the subscriber.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Plugin.Sdk.Attributes;
using Resto.Front.Api;
using Serilog;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;

namespace Plugin.App.EventsHandlers
{
    [Precreation]
    public sealed class OrderChangedHandler : IEventsHandler
    {
        /// <summary>
        /// Released in Dispose; disposing it ends the order-update subscription.
        /// </summary>
        private readonly IDisposable _subscription;
        private readonly INotificationService _notificationService;
        private readonly IOperationService _operationService;
        private readonly ILogger _logger;

        public OrderChangedHandler(INotificationService notificationService,
            IOperationService operationService,
            ILogger logger)
        {
            _notificationService = notificationService;
            _operationService = operationService;
            _logger = logger;

            // Wrapping the subscription in a CompositeDisposable lets one Dispose call release
            // everything added to it here.
            var subscriptions = new CompositeDisposable();
            subscriptions.Add(_notificationService.OrderChanged
                .Where(args => args.EventType == EntityEventType.Updated)
                .Select(args => args.Entity)
                .Subscribe(LogChanges));
            _subscription = subscriptions;
        }

        private void LogChanges(IOrder order)
        {
            _logger.Information("[OrderChanged] {OrderNumber}:{OrderId} ResultSum: {ResultSum}, Guest: {GuestInfo}, Payments: {Payments}",
                order.Number,
                order.Id,
                order.ResultSum,
                GetClientInfo(order),
                GetPaymentsInfo(order));
        }

        private string GetClientInfo(IOrder order)
        {
            try
            {
                // With no customers FirstOrDefault returns Guid.Empty, which the check below
                // catches; when there are several customers only the first is reported.
                var orderClientId = order.CustomerIds.FirstOrDefault();
                if (orderClientId == Guid.Empty)
                    return "order have no guest";

                var client = _operationService.GetClientById(orderClientId);
                if (client == null)
                    return "cant find client by id";

                // When no phone is marked main the null-conditional gives an empty segment, so the
                // text then holds a double space between name and card number.
                return $"{client.Name} {client.Phones.FirstOrDefault(x => x.IsMain)?.Value} {client.CardNumber}";
            }
            catch (Exception e)
            {
                return $"error: {e.Message}";
            }
        }

        private string GetPaymentsInfo(IOrder order)
        {
            try
            {
                // Each payment appends a segment that ends in a comma, and an order with no
                // payments leaves the string empty.
                var paymentsInfo = string.Empty;
                foreach (var payment in order.Payments)
                {
                    paymentsInfo += $" Name: {payment.Type.Name}, Sum: {payment.Sum}, Status: {Enum.GetName(typeof(PaymentStatus), payment.Status)},";
                }

                if (string.IsNullOrEmpty(paymentsInfo))
                    return "order have no payments";

                // Drops the trailing comma, so one cash payment of 100 gives " Name: Cash, Sum:
                // 100, Status: …". Enum.GetName returns null for an undefined status, which prints
                // as empty.
                return paymentsInfo.Remove(paymentsInfo.Length - 1);
            }
            catch (Exception e)
            {
                return $"error: {e.Message}";
            }
        }

        public void Dispose()
        {
            _subscription.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
