/*
 * Sends and deletes SailPlay purchases for iiko orders, keyed by the order number from
 * OrderNumSailPlayHelper. SendOrder looks up the order's user by the stored phone, builds the cart
 * and attributes, and posts the purchase. Failures are logged in both methods; SendOrder also
 * reports them as null.
 */
using Clients.SailPlay;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Models;
using Plugin.App.Extensions.SailPlay;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.App.Services.SailPlay;

/// <summary>
/// Сервис бонусной программы SailPlay: покупки по заказам
/// </summary>
public sealed class LoyaltySailPlayService : ILoyaltySailPlayService
{
    private readonly SailPlayClient _client;
    private readonly IOrderUserService _orderUserService;
    private readonly ISailPlayAttributesService _attributesService;
    private readonly ILogger _logger;

    public LoyaltySailPlayService(SailPlayClient client, IOrderUserService orderUserService, ISailPlayAttributesService attributesService, ILogger logger)
    {
        _client = client;
        _orderUserService = orderUserService;
        _attributesService = attributesService;
        _logger = logger;
    }

    public Response SendOrder(IOrder order)
    {
        var orderNum = OrderNumSailPlayHelper.GetOrderNum(order);
        // A null phone, meaning no user is linked to the order, is passed through, and the client
        // then omits user_phone.
        var answer = _client.NewPurchase(orderNum, _orderUserService.GetUserData(order)?.Phone, order.Items.GetCart(), _attributesService.GetOrderAttributes(order));
        // Anything but status ok counts as failure, including transport errors that the client
        // turned into a Message.
        if (answer.Status == ResponceStatus.Done)
            return answer;

        _logger.Warning("Purchase {OrderNum} was not sent: {Message}", orderNum, answer.Message);
        return null;
    }

    public void DeleteOrder(IOrder order)
    {
        var orderNum = OrderNumSailPlayHelper.GetOrderNum(order);
        var answer = _client.DeletePurchase(orderNum);
        if (answer.Status != ResponceStatus.Done)
            _logger.Warning("Purchase {OrderNum} was not deleted: {Message}", orderNum, answer.Message);
    }
}
