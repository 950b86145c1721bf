/*
 * Turns a barcode scanned while an order is being edited into a loyalty guest attached to that
 * order. The constructor subscribes OnBarcodeScanned to the notification service's scan stream.
 * Each scan is classified as a phone or card number, the guest is looked up through the user
 * service, and on success the guest is passed to the order user service with the order and
 * operation service carried by the event. Dispose ends the subscription.
 */
using System;
using System.Reactive.Disposables;
using Autofac;
using Clients.SailPlay.Base;
using Plugin.App.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Wpf;
using Plugin.Sdk.Wpf.Validators;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.EventsHandlers
{
    [Precreation]
    public sealed class BarcodeScanHandler : IEventsHandler
    {
        /// <summary>
        /// Holds the CompositeDisposable built in the constructor, so Dispose can end the scan
        /// subscription in one call.
        /// </summary>
        private readonly IDisposable _subscription;
        private readonly INotificationService _notificationService;
        private readonly IOperationService _operationService;
        private readonly ISailPlayUserService _sailPlayUserService;
        private readonly IOrderUserService _orderUserService;
        private readonly ILogger _logger;

        public BarcodeScanHandler(INotificationService notificationService,
            IOperationService operationService,
            ISailPlayUserService sailPlayUserService,
            IOrderUserService orderUserService,
            ILogger logger)
        {
            _notificationService = notificationService;
            _operationService = operationService;
            _sailPlayUserService = sailPlayUserService;
            _orderUserService = orderUserService;
            _logger = logger;

            var subscriptions = new CompositeDisposable();
            subscriptions.Add(_notificationService.OrderEditBarcodeScanned.Subscribe(OnBarcodeScanned));
            _subscription = subscriptions;
        }

        public ILoyaltySailPlayService LoyaltyService => PluginContext.Container.Resolve<ILoyaltySailPlayService>();

        /// <summary>
        /// Returns true only when a guest was found and added to the order; every failure path
        /// records an error message or log entry and returns false. Exceptions from the lookup or
        /// from AddUser are caught and logged here, so they are not passed on to the notification
        /// stream.
        /// </summary>
        private bool OnBarcodeScanned((string barcode, Resto.Front.Api.Data.Orders.IOrder order, IOperationService operationService, Resto.Front.Api.UI.IViewManager viewManager) tuple)
        {
            try
            {
                Clients.SailPlay.Models.UserData user = null;

                // Phone is checked first, so a value that passes both validators is looked up as a
                // phone number.
                if (new PhoneValidator().Validate(tuple.barcode).IsValid)
                {
                    tuple.viewManager.ChangeProgressBarMessage("Получение информации о пользователе через номер телефона.");
                    user = _sailPlayUserService.GetUserDataByPhone(tuple.barcode);
                }
                else if (new CardNumberValidator().Validate(tuple.barcode).IsValid)
                {
                    tuple.viewManager.ChangeProgressBarMessage("Получение информации о пользователе через номер карты.");
                    user = _sailPlayUserService.GetUserData(tuple.barcode);
                }
                else
                {
                    // Neither validator accepted the value, so no lookup is attempted.
                    _operationService.AddErrorMessage($"Значение '{tuple.barcode}' не было определено как телефон или карта.");
                    return false;
                }

                // The client status enum is compared to SailPlayStatus.Ok by numeric value through
                // the uint cast; a null user and any non-Ok status give the same error.
                if (user == null || user.Status != (Clients.SailPlay.Enums.ResponceStatus)(uint)SailPlayStatus.Ok)
                {
                    _operationService.AddErrorMessage("Неудалось получить информацию о госте.");
                    return false;
                }

                // Uses the operation service supplied with the event; the injected one is used
                // here only for error messages.
                _orderUserService.AddUser(tuple.order, user, tuple.operationService);

                return true;
            }
            catch (Exception exception)
            {
                _logger.Error(exception, exception.Message);
                return false;
            }
        }

        public void Dispose()
        {
            _subscription.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
