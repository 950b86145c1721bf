/*
 * Background worker that runs every 3 seconds and links loyalty users to open orders. Each tick
 * takes the unclosed orders that have no product with the marker SKU. First it looks for a value
 * scanned into an order's external data and resolves it as a card, or failing that a phone, into
 * SailPlay user data. It then either attaches that user or adds the commented product. If any
 * order succeeds this way, the tick ends. Otherwise each order's existing user data is checked,
 * and orders whose status is Done get the commented product. Errors are logged, not rethrown.
 */
using Awesome.Worker.Base;
using System;
using System.Linq;
using Serilog;
using System.Collections.Generic;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.App.Interfaces;
using Plugin.App.Models.Configs;
using Plugin.App.Extensions.SailPlay;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Extensions;
using Plugin.Sdk.Services;
using Clients.SailPlay.Models;

namespace Plugin.App.Workers
{
    [Precreation]
    public class ChekinWorker : BaseWorker, IWorker, IDisposable
    {
        #region Members

        /// <summary>
        /// Elapsed skips every order that already contains a product with this SKU.
        /// </summary>
        private const string _article = "13579024680135790123";

        /// <summary>
        /// Ключ значения
        /// </summary>
        private const string _chekinScannedValueKey = "arbus.iikowaiter.checkinscannedvalue";

        /// <summary>
        /// Диапозон символов
        /// </summary>
        private readonly string _rangeCountCharCardNumber;

        /// <summary>
        /// Данные пользователя
        /// </summary>
        private readonly ICredentials _credentials;

        /// <summary>
        /// Объект,предоставляющий API для выполнения различных операций в ресторане.
        /// </summary>
        private readonly IOperationService _operationService;
        
        /// <summary>
        /// Сервис для валидации
        /// </summary>
        private readonly IValidateService _validateService;

        /// <summary>
        /// Сервис работы с пользователем SailPlay
        /// </summary>
        private readonly ISailPlayUserService _sailPlayUserService;

        /// <summary>
        /// Сервис работы с заказом
        /// </summary>
        private readonly IOrderUserService _orderUserService;

        /// <summary>
        /// Сервис работы с комментариями к продукту в заказе.
        /// </summary>
        private readonly IOrderProductCommentService _orderProductCommentService;

        #endregion

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="logger">Логгер</param>
        /// <param name="credentials">Данные пользователя</param>
        /// <param name="operationService">Объект,предоставляющий API для выполнения различных операций в ресторане.</param>
        /// <param name="validateService">Сервис для валидации</param>
        /// <param name="sailPlayUserService">Сервис работы с пользователем SailPlay</param>
        /// <param name="orderUserService">Сервис работы с заказом</param>
        /// <param name="orderProductCommentService">Сервис работы с комментариями к продукту в заказе.</param>
        /// <param name="configurationService">Сервис для работы с конфигурацией плагина</param>
        public ChekinWorker(ILogger logger, ICredentials credentials, IOperationService operationService, IValidateService validateService, ISailPlayUserService sailPlayUserService, IOrderUserService orderUserService, IOrderProductCommentService orderProductCommentService, BaseConfigurationService<SailPlayPluginConfig> configurationService)
            : base(nameof(ChekinWorker), TimeSpan.FromSeconds(3), false, logger)
        {
            _credentials = credentials;
            _operationService = operationService;
            _validateService = validateService;
            _sailPlayUserService = sailPlayUserService;
            _orderUserService = orderUserService;
            _orderProductCommentService = orderProductCommentService;
            // The range setting is read once here, so a changed setting applies only to a newly
            // created worker.
            _rangeCountCharCardNumber = configurationService.Get().RangeCountCharCardNumber;
            // Start is called after every field is assigned, so a tick reads fully initialised
            // fields.
            Start();
        }

        public override void Elapsed()
        {
            try
            {
                // The query is lazy. These filters run again each time it is enumerated, both in
                // TryAddCommentByOrderExternalData and in the loop below.
                var orders = _operationService.GetOrders(false).Where(o => o.Status != OrderStatus.Closed).Where(o => o.Items != null && !o.Items.GetProducts().Any(p => p.Sku == _article));
                // If a scanned value succeeds for even one order, the fallback loop is skipped for
                // the whole tick.
                if (TryAddCommentByOrderExternalData(orders))
                {
                    return;
                }

                foreach (var order in orders)
                {
                    // The order is fetched again by id instead of using the listed instance.
                    var orderActual = _operationService.GetOrderById(order.Id);
                    var userData = _orderUserService.GetUserData(orderActual);
                    // Null user data compares as not Done, so that order is skipped.
                    if (userData?.Status == Clients.SailPlay.Enums.ResponceStatus.Done)
                    {
                        _orderProductCommentService.AddCommentedProductToOrder(_operationService, orderActual, userData);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Сравнить внешние данные заказа со сканированным значением в заказе
        /// </summary>
        /// <param name="orders">Список заказов</param>
        /// <returns>True/False</returns>
        private bool TryAddCommentByOrderExternalData(IEnumerable<IOrder> orders)
        {
            // Stays false unless some order yields user data with status Done.
            var result = false;

            try
            {
                foreach (var order in orders)
                {
                    var orderActual = _operationService.GetOrderById(order.Id);
                    // A null or empty value means nothing was scanned for this order.
                    var checkinValue = _operationService.TryGetOrderExternalDataByKey(orderActual, _chekinScannedValueKey);
                    UserData userData = null;
                    if (!string.IsNullOrEmpty(checkinValue))
                    {
                        // Card is tested before phone, so a value that passes both validators is
                        // looked up as a card.
                        if (CardValidate(checkinValue))
                        {
                            userData = _sailPlayUserService.GetUserData(checkinValue);
                        }
                        else if (PhoneValidate(checkinValue))
                        {
                            userData = _sailPlayUserService.GetUserDataByPhone(checkinValue);
                        }
                        else
                        {
                            // A value that is neither a card nor a phone stays in external data
                            // and is checked again on the next tick.
                            continue;
                        }

                        // A failed or non-Done lookup leaves result unchanged and keeps the scan
                        // key.
                        if ((userData != null) && (userData?.Status == Clients.SailPlay.Enums.ResponceStatus.Done))
                        {
                            // If the scanned user equals the order's current user, only the
                            // commented product is added and the scan key is kept.
                            if (userData == _orderUserService.GetUserData(orderActual))
                            {
                                _orderProductCommentService.AddCommentedProductToOrder(_operationService, orderActual, userData);
                            }
                            else
                            {
                                // Otherwise the user is attached, the order is re-read, and the
                                // scan key is deleted from that fresh copy so the value is not
                                // resolved again.
                                _orderUserService.AddUser(orderActual, userData, _operationService);
                                orderActual = _operationService.GetOrderById(orderActual.Id);
                                _operationService.DeleteOrderExternalData(_chekinScannedValueKey, orderActual, _credentials);
                            }
                            // Set in both branches. A single success makes Elapsed skip its
                            // fallback loop.
                            result = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop partway through. Orders already handled keep result
                // true.
                Logger.Error(ex, ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Проверить телефон на валидность
        /// </summary>
        /// <param name="phoneNumber">Телефон</param>
        /// <returns>True/False</returns>
        private bool PhoneValidate(string phoneNumber)
        {
            return _validateService.Phone(phoneNumber);
        }

        /// <summary>
        /// Проверка карты на валилность
        /// </summary>
        /// <param name="cardNumber">Номер карты</param>
        /// <returns>True/False</returns>
        private bool CardValidate(string cardNumber)
        {
            // Card validity depends on the configured range text, which ValidateService.Card
            // parses into bounds.
            return _validateService.Card(cardNumber, _rangeCountCharCardNumber);
        }
    }
}
