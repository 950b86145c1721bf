/*
 * Asks the loyalty service to delete an order whenever the notification service reports that order
 * as storned. The constructor subscribes OnOrderStorned to that stream and keeps the subscription
 * so Dispose can end it.
 */
using System;
using System.Reactive.Disposables;
using Autofac;
using Plugin.App.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Wpf;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.EventsHandlers
{
    [Precreation]
    public sealed class OrderStornedHandler : IEventsHandler
    {
        private readonly IDisposable _subscription;
        private readonly INotificationService _notificationService;
        private readonly ILogger _logger;

        public OrderStornedHandler(INotificationService notificationService,
            ILogger logger)
        {
            _notificationService = notificationService;
            _logger = logger;

            var subscriptions = new CompositeDisposable();
            subscriptions.Add(_notificationService.OrderStorned.Subscribe(OnOrderStorned));
            _subscription = subscriptions;
        }

        /// <summary>
        /// Resolved from the plugin container on each access, so the service is looked up when an
        /// event arrives rather than at construction.
        /// </summary>
        public ILoyaltySailPlayService LoyaltyService => PluginContext.Container.Resolve<ILoyaltySailPlayService>();

        /// <summary>
        /// Only the order from the event is used; the role and user are ignored. Any exception from
        /// DeleteOrder is logged and not passed on to the notification stream.
        /// </summary>
        private void OnOrderStorned((Resto.Front.Api.Data.Orders.IOrder order, Guid roleId, Resto.Front.Api.Data.Security.IUser user) args)
        {
            try
            {
                LoyaltyService.DeleteOrder(args.order);
            }
            catch (Exception e)
            {
                _logger.Error(e, e.Message);
            }
        }

        public void Dispose()
        {
            _subscription.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
