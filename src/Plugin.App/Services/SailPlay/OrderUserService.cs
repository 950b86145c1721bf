/*
 * Links a SailPlay user to an order by storing only the phone in the order's external data under
 * UserPhoneKey. GetUserData reads that phone back and fetches fresh user data from SailPlay, so
 * name and points are never stored in the order.
 */
using Clients.SailPlay.Models;
using Plugin.App.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;

namespace Plugin.App.Services.SailPlay;

/// <summary>
/// Сервис работы с пользователем SailPlay в заказе: телефон пользователя хранится во внешних данных заказа
/// </summary>
public sealed class OrderUserService : IOrderUserService
{
    /// <summary>
    /// Ключ внешних данных заказа с телефоном пользователя
    /// </summary>
    public const string UserPhoneKey = "sailplay.userphone";

    private readonly IOperationService _operationService;
    private readonly ISailPlayUserService _sailPlayUserService;
    private readonly ICredentials _credentials;

    public OrderUserService(IOperationService operationService, ISailPlayUserService sailPlayUserService, ICredentials credentials)
    {
        _operationService = operationService;
        _sailPlayUserService = sailPlayUserService;
        _credentials = credentials;
    }

    public void AddUser(IOrder order, UserData user, IOperationService operationService)
    {
        // Uses the operationService passed by the caller rather than the injected one, with the
        // plugin's credentials.
        operationService.AddOrderExternalData(UserPhoneKey, user.Phone, false, order, _credentials);
    }

    public UserData GetUserData(IOrder order)
    {
        var phone = _operationService.TryGetOrderExternalDataByKey(order, UserPhoneKey);
        // An order with no stored phone, or an empty one, yields null without calling SailPlay.
        return string.IsNullOrEmpty(phone) ? null : _sailPlayUserService.GetUserDataByPhone(phone);
    }
}
