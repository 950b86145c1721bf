// Заменитель программы iiko Front (не воссоздаётся): состояние ресторана в памяти, уведомления и загрузка плагина.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using static System.FormattableString;

namespace FrontHost;

/// <summary>Замена iiko Front: данные ресторана в памяти, события, загрузка плагина.</summary>
public class Host(string configsDirectory) : IOperationService, INotificationService, IPluginIntegrationService, IViewManager
{
    public const string CheckinKey = "arbus.iikowaiter.checkinscannedvalue", UserPin = "<USER_PIN>";
    readonly object sync = new();
    readonly List<ProductGroup> groups = [];
    readonly List<Product> products = [];
    readonly List<Order> orders = [];
    readonly List<Client> clients = [];
    readonly PaymentType[] paymentTypes = [new() { Name = "Наличные", Kind = PaymentTypeKind.Cash }, new() { Name = "Карта", Kind = PaymentTypeKind.CardExternal },
        new() { Name = "SailPlayDiscount", Kind = PaymentTypeKind.External }, new() { Name = "SailPlayPoints", Kind = PaymentTypeKind.IikoCard }];
    readonly Subject<EntityChangedEventArgs<IOrder>> orderChanged = new();
    readonly Subject<EntityChangedEventArgs<IProduct>> productChanged = new();
    readonly Subject<(IOrder, Guid, IUser)> orderStorned = new();
    readonly Handlers<(string, IOrder, IOperationService, IViewManager)> barcodeScanned = new();

    public User User { get; } = new() { Name = "Кассир" };
    public List<string> Notifications { get; } = [];
    public List<string> Errors { get; } = [];

    /// <summary>
    /// includeDeleted is ignored here and every stored order comes back, while iiko Front leaves
    /// deleted orders out when it is false.
    /// </summary>
    public IReadOnlyList<IOrder> GetOrders(bool includeDeleted) => Locked(() => orders.ToList<IOrder>());
    public IOrder GetOrderById(Guid id) => TryGetOrderById(id) ?? throw NotFound($"Order {id}");
    public IOrder TryGetOrderById(Guid id) => Locked(() => orders.Find(o => o.Id == id));
    public IProduct GetProductById(Guid id) => TryGetProductById(id) ?? throw NotFound($"Product {id}");
    public IProduct TryGetProductById(Guid id) => Locked(() => products.Find(p => p.Id == id));
    public IReadOnlyList<IProduct> GetAllProducts() => Locked(() => products.ToList<IProduct>());
    public IReadOnlyList<IProductGroup> GetProductGroups() => Locked(() => groups.ToList<IProductGroup>());
    /// <summary>
    /// Always an empty list in this stub, whatever the product, unlike iiko Front, which returns
    /// the product's group modifiers.
    /// </summary>
    public IReadOnlyList<IGroupModifier> GetGroupModifiers(IProduct product) => [];
    public IReadOnlyList<IPaymentType> GetPaymentTypes() => paymentTypes;
    public IClient GetClientById(Guid id) => Locked(() => clients.Find(c => c.Id == id));
    public IEditSession CreateEditSession() => new EditSession(this);

    public void SubmitChanges(ICredentials credentials, IEditSession session)
    {
        var added = ((EditSession)session).Added;
        lock (sync)
        {
            Check(credentials);
            if (added.Any(a => a.order.Status == OrderStatus.Closed)) throw new ConstraintViolationException("Order is closed");
            added.ForEach(a => a.order.ItemList.Add(a.item));
        }
        added.Select(a => a.order).Distinct().ToList().ForEach(Changed);
    }

    public void AddNotificationMessage(string message) { Console.WriteLine("[notification] " + message); lock (sync) Notifications.Add(message); }
    public void AddErrorMessage(string message) { Console.WriteLine("[error] " + message); lock (sync) Errors.Add(message); }
    public string TryGetOrderExternalDataByKey(IOrder order, string key) => Locked(() => Find(order).Data.TryGetValue(key, out var v) ? v : null);
    public void AddOrderExternalData(string key, string value, bool isPublic, IOrder order, ICredentials credentials) => Update(order, o => { Check(credentials); o.Data[key] = value; });
    public void DeleteOrderExternalData(string key, IOrder order, ICredentials credentials) => Update(order, o => { Check(credentials); o.Data.Remove(key); });
    public ICredentials AuthenticateByPin(string pin) => pin == UserPin ? new Credentials { User = User } : throw new UnauthorizedAccessException("Wrong PIN");

    public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => orderChanged;
    public IObservable<EntityChangedEventArgs<IProduct>> ProductChanged => productChanged;
    public IObservable<(IOrder order, Guid roleId, IUser user)> OrderStorned => orderStorned;
    public IHandlers<(string barcode, IOrder order, IOperationService operationService, IViewManager viewManager)> OrderEditBarcodeScanned => barcodeScanned;
    public string GetConfigsDirectoryPath() => configsDirectory;
    /// <summary>
    /// Only writes the message to the console, while iiko Front shows it on its progress bar.
    /// </summary>
    public void ChangeProgressBarMessage(string message) => Console.WriteLine("[progress] " + message);
    /// <summary>
    /// Shows no keyboard and returns initialText unchanged, while iiko Front lets the user type
    /// text on an on-screen keyboard.
    /// </summary>
    public string ShowKeyboard(string title, string initialText) => initialText;
    /// <summary>
    /// No popup appears here: the message is only printed and added to Errors, unlike iiko Front,
    /// which displays it in a popup.
    /// </summary>
    public void ShowErrorPopup(string message) => AddErrorMessage(message);

    public ProductGroup AddGroup(string number, string name, string parentNumber = null)
    {
        var g = new ProductGroup(this) { Number = number, Name = name, Parent = Group(parentNumber) };
        lock (sync) groups.Add(g);
        return g;
    }

    public Product AddProduct(string number, string name, decimal price, string groupNumber = null)
    {
        var p = new Product { Number = number, Name = name, Price = price, Group = Group(groupNumber) };
        lock (sync) products.Add(p);
        productChanged.OnNext(new(EntityEventType.Created, p));
        return p;
    }

    public Order OpenOrder()
    {
        Order o;
        lock (sync) orders.Add(o = new(sync) { Number = orders.Count + 1, OpenTime = DateTime.Now, Cashier = User, Waiter = User, Guests = [new Guest()] });
        orderChanged.OnNext(new(EntityEventType.Created, o));
        return o;
    }

    public void AddItem(int orderNumber, string productNumber, decimal amount = 1) =>
        Update(ByNumber(orderNumber), o => o.ItemList.Add(new OrderItem(products.Find(p => p.Number == productNumber) ?? throw NotFound("Product " + productNumber), amount)));

    public bool ScanBarcode(int orderNumber, string barcode) => barcodeScanned.Invoke((barcode, ByNumber(orderNumber), this, this));
    public void SetCheckin(int orderNumber, string value) => Update(ByNumber(orderNumber), o => o.Data[CheckinKey] = value);

    public void Pay(int orderNumber, string paymentTypeName, decimal sum)
    {
        var t = paymentTypes.FirstOrDefault(x => x.Name == paymentTypeName) ?? throw NotFound("Payment type " + paymentTypeName);
        var data = t.Kind == PaymentTypeKind.External ? new IikoCard51PaymentItemAdditionalData()
            : t.Kind == PaymentTypeKind.IikoCard ? new WriteoffPaymentItemAdditionalData() : (IPaymentItemAdditionalData)null;
        Update(ByNumber(orderNumber), o => o.PaymentList.Add(new PaymentItem { Type = t, Sum = sum, Status = PaymentStatus.Processed, AdditionalData = data }));
    }

    public void Close(int orderNumber) => Update(ByNumber(orderNumber), o => { o.Status = OrderStatus.Closed; o.CloseTime = DateTime.Now; });
    public void Storno(int orderNumber) => orderStorned.OnNext((ByNumber(orderNumber), Guid.Empty, User));

    public Client AddClient(int orderNumber, string name, string phone, string card)
    {
        var c = new Client { Name = name, CardNumber = card, Phones = [new Phone { Value = phone, IsMain = true }] };
        Update(ByNumber(orderNumber), o => { clients.Add(c); o.CustomerList.Add(c.Id); });
        return c;
    }

    public string ShowOrder(int orderNumber)
    {
        var o = ByNumber(orderNumber);
        List<string> lines = [$"order {o.Number} {o.Id}", $"status {o.Status}", Invariant($"sum {o.ResultSum}")];
        lock (sync)
        {
            lines.AddRange(o.ItemList.OfType<OrderItem>().Select(i => Invariant($"item {i.Product.Number} {i.Product.Name} {i.Amount} {i.ResultSum} {i.Comment}").TrimEnd()));
            lines.AddRange(o.Data.Select(d => $"data {d.Key}={d.Value}"));
            lines.AddRange(o.PaymentList.Select(p => Invariant($"payment {p.Type.Name} {p.Sum}")));
        }
        return string.Join(Environment.NewLine, lines);
    }

    public IFrontPlugin LoadPlugin(string assemblyPath)
    {
        if (!File.Exists(assemblyPath)) throw new FileNotFoundException("Plugin not found: " + assemblyPath);
        Type[] types;
        try { types = Assembly.LoadFrom(assemblyPath).GetTypes(); }
        catch (ReflectionTypeLoadException e) { types = e.Types; }
        var type = types.SingleOrDefault(IsPlugin)
            ?? throw new InvalidOperationException("No IFrontPlugin type in " + assemblyPath);
        try { return (IFrontPlugin)Activator.CreateInstance(type, this, this, this); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
    }

    static bool IsPlugin(Type t)
    {
        try { return t is { IsPublic: true, IsAbstract: false } && typeof(IFrontPlugin).IsAssignableFrom(t); }
        catch (TypeLoadException) { return false; } // без WPF (Mono) не все типы плагина загружаются
    }

    T Locked<T>(Func<T> get) { lock (sync) return get(); }
    static EntityNotFoundException NotFound(string what) => new(what + " not found");
    Order Find(IOrder order) => (Order)GetOrderById(order.Id);
    Order ByNumber(int n) => Locked(() => orders.Find(o => o.Number == n)) ?? throw NotFound($"Order {n}");
    ProductGroup Group(string n) => n == null ? null : Locked(() => groups.Find(g => g.Number == n)) ?? throw NotFound("Group " + n);
    void Check(ICredentials credentials) { if (credentials?.User?.Id != User.Id) throw new UnauthorizedAccessException("Wrong credentials"); }
    void Changed(Order o) => orderChanged.OnNext(new(EntityEventType.Updated, o));

    void Update(IOrder order, Action<Order> change)
    {
        var o = Find(order);
        lock (sync) change(o);
        Changed(o);
    }

    class EditSession(Host host) : IEditSession
    {
        internal readonly List<(Order order, OrderItem item)> Added = [];

        public IOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrder order, IOrderGuest guest)
        {
            var item = new OrderItem((Product)host.GetProductById(product.Id), amount);
            Added.Add((host.Find(order), item));
            return item;
        }

        public void ChangeOrderItemComment(string comment, IOrderProductItemStub item, IOrder order) => Added.First(a => a.item.Id == item.Id).item.Comment = comment;
    }

    class Handlers<T> : IHandlers<T>
    {
        readonly List<Func<T, bool>> list = [];

        public IDisposable Subscribe(Func<T, bool> handler)
        {
            lock (list) list.Add(handler);
            return Disposable.Create(() => { lock (list) list.Remove(handler); });
        }

        public bool Invoke(T args) { Func<T, bool>[] copy; lock (list) copy = [.. list]; return copy.Any(h => h(args)); }
    }
}
