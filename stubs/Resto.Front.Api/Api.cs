// Замена iiko Front API (Resto.Front.Api): сборка iiko не публикуется, здесь только типы и члены, которые вызывает плагин.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>
    /// Плагин, который создаёт iiko Front: конструктор (IOperationService, INotificationService, IPluginIntegrationService).
    /// </summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>
    /// Операции в ресторане.
    /// </summary>
    public interface IOperationService
    {
        IReadOnlyList<IOrder> GetOrders(bool includeDeleted);
        IOrder GetOrderById(Guid id);
        IOrder TryGetOrderById(Guid id);
        IProduct GetProductById(Guid id);
        IProduct TryGetProductById(Guid id);
        IReadOnlyList<IProduct> GetAllProducts();
        IReadOnlyList<IProductGroup> GetProductGroups();
        IReadOnlyList<IGroupModifier> GetGroupModifiers(IProduct product);
        IReadOnlyList<IPaymentType> GetPaymentTypes();
        IClient GetClientById(Guid id);
        IEditSession CreateEditSession();
        void SubmitChanges(ICredentials credentials, IEditSession session);
        void AddNotificationMessage(string message);
        void AddErrorMessage(string message);
        string TryGetOrderExternalDataByKey(IOrder order, string key);
        void AddOrderExternalData(string key, string value, bool isPublic, IOrder order, ICredentials credentials);
        void DeleteOrderExternalData(string key, IOrder order, ICredentials credentials);
        ICredentials AuthenticateByPin(string pin);
    }

    /// <summary>
    /// Набор изменений заказа, применяемый в SubmitChanges.
    /// </summary>
    public interface IEditSession
    {
        IOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrder order, IOrderGuest guest);
        void ChangeOrderItemComment(string comment, IOrderProductItemStub item, IOrder order);
    }

    /// <summary>
    /// Уведомления iiko Front.
    /// </summary>
    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
        IObservable<EntityChangedEventArgs<IProduct>> ProductChanged { get; }
        IObservable<(IOrder order, Guid roleId, IUser user)> OrderStorned { get; }
        IHandlers<(string barcode, IOrder order, IOperationService operationService, IViewManager viewManager)> OrderEditBarcodeScanned { get; }
    }

    /// <summary>
    /// Обработчики события, возвращающие true, если событие обработано.
    /// </summary>
    public interface IHandlers<T>
    {
        IDisposable Subscribe(Func<T, bool> handler);
    }

    /// <summary>
    /// Интеграция плагина с iiko Front.
    /// </summary>
    public interface IPluginIntegrationService
    {
        string GetConfigsDirectoryPath();
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        void ChangeProgressBarMessage(string message);
        string ShowKeyboard(string title, string initialText);
        void ShowErrorPopup(string message);
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class EntityNotFoundException : Exception
    {
        public EntityNotFoundException(string message) : base(message) { }
    }

    public class ConstraintViolationException : Exception
    {
        public ConstraintViolationException(string message) : base(message) { }
    }
}

namespace Resto.Front.Api.Extensions
{
    /// <summary>
    /// Пространство имён, которое подключают воркеры плагина; вызываемых из него членов нет.
    /// </summary>
    public static class ApiExtensions
    {
    }
}

namespace Resto.Front.Api.Data.Common
{
    public enum EntityEventType { Created, Updated, Removed }

    public sealed class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(EntityEventType eventType, T entity)
        {
            EventType = eventType;
            Entity = entity;
        }

        public EntityEventType EventType { get; }
        public T Entity { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials
    {
        IUser User { get; }
    }

    public interface IUser
    {
        Guid Id { get; }
        string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Brd
{
    public interface IClient
    {
        string Name { get; }
        string CardNumber { get; }
        IReadOnlyList<IPhone> Phones { get; }
    }

    public interface IPhone
    {
        string Value { get; }
        bool IsMain { get; }
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProduct
    {
        Guid Id { get; }
        string Number { get; }
        string Name { get; }
        bool IsActive { get; }
        IProductGroup TryGetParent();
    }

    public interface IProductGroup
    {
        Guid Id { get; }
        string Number { get; }
        string Name { get; }
        IProductGroup TryGetParent();
        IReadOnlyList<IProduct> TryGetChildProducts();
        IReadOnlyList<IProductGroup> TryGetChildGroups();
    }

    public interface IGroupModifier
    {
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public enum PaymentTypeKind { Unknown, Cash, CardExternal, CreditCard, IikoCard, Voucher, External, SmartSale, Sberbank, TRPOS }

    public enum PaymentStatus { New, Processed, Storned }

    public interface IPaymentType
    {
        Guid Id { get; }
        string Name { get; }
        PaymentTypeKind Kind { get; }
    }

    public interface IPaymentItem
    {
        IPaymentType Type { get; }
        decimal Sum { get; }
        PaymentStatus Status { get; }
        IPaymentItemAdditionalData AdditionalData { get; }
    }

    public interface IPaymentItemAdditionalData
    {
    }

    public class IikoCard51PaymentItemAdditionalData : IPaymentItemAdditionalData
    {
    }

    public class WriteoffPaymentItemAdditionalData : IPaymentItemAdditionalData
    {
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus { New, Bill, Closed, Deleted }

    public enum OrderServiceType { Common, DeliveryByCourier, DeliveryPickUp }

    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        OrderStatus Status { get; }
        decimal ResultSum { get; }
        DateTime OpenTime { get; }
        DateTime? CloseTime { get; }
        IUser Cashier { get; }
        IUser Waiter { get; }
        IReadOnlyList<Guid> CustomerIds { get; }
        IReadOnlyList<IOrderGuest> Guests { get; }
        IReadOnlyList<IOrderRootItem> Items { get; }
        IReadOnlyList<IPaymentItem> Payments { get; }
    }

    public interface IDeliveryOrder : IOrder
    {
        IOrderType OrderType { get; }
        string OriginName { get; }
    }

    public interface IOrderType
    {
        OrderServiceType OrderServiceType { get; }
    }

    public interface IOrderGuest
    {
        Guid Id { get; }
    }

    public interface IOrderRootItem
    {
        Guid Id { get; }
        bool Deleted { get; }
    }

    public interface IOrderProductItemStub
    {
        Guid Id { get; }
    }

    public interface IOrderProductItem : IOrderRootItem, IOrderProductItemStub
    {
        new Guid Id { get; }
        IProduct Product { get; }
        decimal Amount { get; }
        decimal ResultSum { get; }
        string Comment { get; }
        IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; }
    }

    public interface IOrderModifierItem
    {
        Guid Id { get; }
        IProduct Product { get; }
        decimal Amount { get; }
        decimal ResultSum { get; }
    }

    public interface IOrderServiceItem : IOrderRootItem
    {
        IProduct Service { get; }
        decimal ResultSum { get; }
    }

    public interface IOrderCompoundItem : IOrderRootItem
    {
        decimal Amount { get; }
        IOrderCompoundItemComponent PrimaryComponent { get; }
        IOrderCompoundItemComponent SecondaryComponent { get; }
        IReadOnlyList<IOrderModifierItem> CommonModifiers { get; }
    }

    public interface IOrderCompoundItemComponent
    {
        Guid Id { get; }
        IProduct Product { get; }
        decimal ResultSum { get; }
        IReadOnlyList<IOrderModifierItem> Modifiers { get; }
    }
}
