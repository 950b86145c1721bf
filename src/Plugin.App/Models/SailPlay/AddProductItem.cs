using System;
using Plugin.App.Interfaces;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;

namespace Plugin.App.Models.SailPlay
{
    /// <summary>
    /// Блюдо быстрого меню, добавляемое в заказ
    /// </summary>
    public class AddProductItem
    {
        /// <summary>
        /// Идентификатор продукта
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Экран диалога
        /// </summary>
        public IScreen Screen { get; set; }

        /// <summary>
        /// Заказ
        /// </summary>
        public IOrder Order { get; set; }

        /// <summary>
        /// Объект, предоставляющий API для выполнения различных операций в ресторане.
        /// </summary>
        public IOperationService OperationService { get; set; }

        /// <summary>
        /// Сервис для переходов по формам плагина
        /// </summary>
        public IViewService ViewService { get; set; }

        /// <summary>
        /// Данные пользователя
        /// </summary>
        public ICredentials Credentials { get; set; }
    }
}
