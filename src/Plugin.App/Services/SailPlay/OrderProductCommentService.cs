/*
 * Records a SailPlay guest in an order by adding one unit of a dedicated product and writing the
 * guest's name, phone and points into that item's comment. Both changes go into one edit session
 * submitted with the plugin's credentials.
 */
using System.Linq;
using Clients.SailPlay.Models;
using Plugin.App.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Serilog;

namespace Plugin.App.Services.SailPlay;

/// <summary>
/// Сервис работы с комментариями к продукту в заказе
/// </summary>
public sealed class OrderProductCommentService : IOrderProductCommentService
{
    /// <summary>
    /// Номер продукта, к которому пишутся данные гостя
    /// </summary>
    private const string Article = "13579024680135790123";

    private readonly IProductService _productService;
    private readonly ICredentials _credentials;
    private readonly ILogger _logger;

    public OrderProductCommentService(IProductService productService, ICredentials credentials, ILogger logger)
    {
        _productService = productService;
        _credentials = credentials;
        _logger = logger;
    }

    public void AddCommentedProductToOrder(IOperationService operationService, IOrder order, UserData user)
    {
        // If the catalogue lacks this product, only a warning is logged and the order is left
        // untouched.
        var product = _productService.GetProductByIdentifier(Article);
        if (product == null)
        {
            _logger.Warning("Product {Article} for the guest's comment was not found", Article);
            return;
        }

        var session = operationService.CreateEditSession();
        // The item goes to the first guest of the order, or to null when the order has no guests.
        var item = session.AddOrderProductItem(1, product, order, order.Guests.FirstOrDefault());
        // Whole point balances print without decimals, e.g. 100; others are rounded to at most two
        // places.
        session.ChangeOrderItemComment($"Гость: {user.Name}, телефон: {user.Phone}, баллы: {user.Points:0.##}", item, order);
        // Nothing reaches the order until SubmitChanges applies the session.
        operationService.SubmitChanges(_credentials, session);
    }
}
