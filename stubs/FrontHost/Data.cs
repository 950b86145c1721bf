// Заменитель программы iiko Front (не воссоздаётся): данные, которые хост отдаёт плагину.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;

namespace FrontHost;

/// <summary>Пользователь.</summary>
public class User : IUser { public Guid Id { get; } = Guid.NewGuid(); public string Name { get; set; } }

/// <summary>Учётные данные.</summary>
public class Credentials : ICredentials { public IUser User { get; set; } }

/// <summary>Телефон.</summary>
public class Phone : IPhone { public string Value { get; set; } public bool IsMain { get; set; } }

/// <summary>Клиент.</summary>
public class Client : IClient { public Guid Id { get; } = Guid.NewGuid(); public string Name { get; set; } public string CardNumber { get; set; } public IReadOnlyList<IPhone> Phones { get; set; } }

/// <summary>Гость.</summary>
public class Guest : IOrderGuest { public Guid Id { get; } = Guid.NewGuid(); }

/// <summary>Тип оплаты.</summary>
public class PaymentType : IPaymentType { public Guid Id { get; } = Guid.NewGuid(); public string Name { get; set; } public PaymentTypeKind Kind { get; set; } }

/// <summary>Оплата.</summary>
public class PaymentItem : IPaymentItem { public IPaymentType Type { get; set; } public decimal Sum { get; set; } public PaymentStatus Status { get; set; } public IPaymentItemAdditionalData AdditionalData { get; set; } }

/// <summary>Группа товаров.</summary>
public class ProductGroup(Host host) : IProductGroup
{
    public Guid Id { get; } = Guid.NewGuid();
    public string Number { get; set; }
    public string Name { get; set; }
    public ProductGroup Parent { get; set; }
    public IProductGroup TryGetParent() => Parent;
    public IReadOnlyList<IProduct> TryGetChildProducts() => host.GetAllProducts().Where(p => p.TryGetParent() == this).ToList();
    public IReadOnlyList<IProductGroup> TryGetChildGroups() => host.GetProductGroups().Where(g => g.TryGetParent() == this).ToList();
}

/// <summary>Товар.</summary>
public class Product : IProduct
{
    public Guid Id { get; } = Guid.NewGuid();
    public string Number { get; set; }
    public string Name { get; set; }
    public decimal Price { get; set; }
    public bool IsActive { get; set; } = true;
    public ProductGroup Group { get; set; }
    public IProductGroup TryGetParent() => Group;
}

/// <summary>Позиция заказа.</summary>
public class OrderItem(Product product, decimal amount) : IOrderProductItem
{
    public Guid Id { get; } = Guid.NewGuid();
    /// <summary>
    /// Always false in this stub, whereas in iiko Front a removed item stays in the order and
    /// reports Deleted as true.
    /// </summary>
    public bool Deleted => false;
    public IProduct Product { get; } = product;
    public decimal Amount { get; } = amount;
    /// <summary>
    /// Fixed when the item is built as amount times price, e.g. 2 × 150 = 300, with no modifiers,
    /// whereas in iiko Front the item sum also counts assigned modifiers.
    /// </summary>
    public decimal ResultSum { get; } = amount * product.Price;
    public string Comment { get; set; }
    public IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; } = [];
}

/// <summary>Заказ; списки отдаются копиями под блокировкой хоста.</summary>
public class Order(object sync) : IOrder
{
    internal readonly List<IOrderRootItem> ItemList = [];
    internal readonly List<IPaymentItem> PaymentList = [];
    internal readonly List<Guid> CustomerList = [];
    internal readonly Dictionary<string, string> Data = [];
    public Guid Id { get; } = Guid.NewGuid();
    public int Number { get; set; }
    public OrderStatus Status { get; set; }
    public decimal ResultSum { get { lock (sync) return ItemList.OfType<OrderItem>().Sum(i => i.ResultSum); } }
    public DateTime OpenTime { get; set; }
    public DateTime? CloseTime { get; set; }
    public IUser Cashier { get; set; }
    public IUser Waiter { get; set; }
    public IReadOnlyList<IOrderGuest> Guests { get; set; }
    public IReadOnlyList<Guid> CustomerIds => Copy(CustomerList);
    public IReadOnlyList<IOrderRootItem> Items => Copy(ItemList);
    public IReadOnlyList<IPaymentItem> Payments => Copy(PaymentList);
    List<T> Copy<T>(List<T> list) { lock (sync) return [.. list]; }
}
