/*
 * Every 30 seconds, sends each closed order to the loyalty service once. The sent state lives in
 * the order's external data under "CheckSended". CheckSended reads it, and AsSended writes it
 * after SendOrder returns a non-null answer. An order whose send returns null stays unmarked and
 * is retried on a later tick. An exception is logged and ends that tick's remaining sends.
 */
using System;
using System.Linq;
using Awesome.Worker.Base;
using Autofac;
using Serilog;
using Resto.Front.Api;
using Plugin.App.Interfaces;
using Plugin.Sdk.Wpf;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api.Data.Orders;
using Plugin.Sdk.Attributes;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.Data.Security;

namespace Plugin.App.Workers
{
    [Precreation]
    public class SendOrdersWorker : BaseWorker, IWorker, IDisposable
    {
        #region Members

        /// <summary>
        /// Данные пользователя
        /// </summary>
        private readonly ICredentials _credentials;

        /// <summary>
        /// Объект,предоставляющий API для выполнения различных операций в ресторане.
        /// </summary>
        private readonly IOperationService _operationService;

        #endregion

        /// <summary>
        /// Сервис бонусной программы
        /// </summary>
        public ILoyaltySailPlayService LoyaltyService => PluginContext.Container.Resolve<ILoyaltySailPlayService>();

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="logger">Логгер</param>
        /// <param name="credentials">Данные пользователя</param>
        /// <param name="operationService">Объект,предоставляющий API для выполнения различных операций в ресторане.</param>
        public SendOrdersWorker(ILogger logger, ICredentials credentials, IOperationService operationService)
            : base(nameof(SendOrdersWorker), TimeSpan.FromSeconds(30), false, logger)
        {
            _credentials = credentials;
            _operationService = operationService;
            Start();
        }

        /// <summary>
        /// Действия по таймерe
        /// </summary>
        public override void Elapsed()
        {
            try
            {
                var orders = _operationService.GetOrders(false);
                // Logs every order with its status and sent flag. CheckSended is called here and
                // again in the filter, so external data is read twice per order.
                Logger.Information("[{WorkerName}] Все найденные заказы: {Orders}", nameof(SendOrdersWorker), orders.Select(x => $"{x.Number}:{x.Id} {x.Status} {(CheckSended(x) ? "Отправлен" : "Не отправлен")}").ToList());

                var ordersForSending = orders
                    .Where(item => item.Status == OrderStatus.Closed)
                    .Where(item => !CheckSended(item));
                Logger.Information("[{WorkerName}] Заказы подлежащие отправке: {Orders}", nameof(SendOrdersWorker), ordersForSending?.Select(x => $"{x.Number}:{x.Id}"));

                if (ordersForSending.Any())
                {
                    // ToList fixes the set of orders before any of them is marked sent.
                    ordersForSending.ToList().ForEach(item =>
                    {
                        // LoyaltyService is resolved from PluginContext.Container on each access,
                        // once per order here.
                        var answer = LoyaltyService.SendOrder(item);

                        // A null answer leaves the order unmarked, so it is sent again on the next
                        // tick.
                        if (answer != null)
                        {
                            AsSended(item);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Сверить отправлялся ли заказ или нет
        /// </summary>
        /// <param name="order">Заказ</param>
        /// <returns>True, если заказ уже отправлялся и False - если еще не отправлялся</returns>
        private bool CheckSended(IOrder order)
        {
            // A missing or unparseable value counts as not sent. bool.TryParse ignores case and
            // surrounding spaces, so "true" also counts as sent.
            return bool.TryParse(_operationService.TryGetOrderExternalDataByKey(order, "CheckSended"), out bool result) ? result : false;
        }

        /// <summary>
        /// Отправленный ли заказ
        /// </summary>
        /// <param name="order">Заказ</param>
        private void AsSended(IOrder order)
        {
            // The order is re-fetched by id. If it no longer exists, nothing is marked.
            order = _operationService.TryGetOrderById(order.Id);
            if (order != null)
            {
                // Writes bool.TrueString ("True"), which CheckSended parses back as sent.
                _operationService.AddOrderExternalData("CheckSended", bool.TrueString, false, order, _credentials);
            }
        }
    }
}
