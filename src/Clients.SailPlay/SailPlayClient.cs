/*
 * Calls the SailPlay REST API v2. The user, tag and purchase methods build named parameters and
 * hand them to Send, which runs Execute and turns the reply, or any failure, into a
 * Response-derived object whose Message explains the error. Execute builds the URL api/v2/{route}/
 * and, for authenticated calls, adds a token and the department id. Token logs in once under a
 * lock and caches the token for the life of the client. Basket methods return the raw
 * IRestResponse instead, converting exceptions into an error response. Parameters whose value is
 * null are dropped, so optional arguments can be passed as null.
 */
using System;
using System.Collections.Generic;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Interfaces;
using Clients.SailPlay.Models;
using Newtonsoft.Json;
using RestSharp;

namespace Clients.SailPlay;

/// <summary>Клиент REST API v2 SailPlay.</summary>
public class SailPlayClient : IBasketClient
{
    private readonly SailPlayConfig _config;
    private readonly object _lock = new object();
    /// <summary>
    /// Cached login token: null until the first successful login, then reused, because nothing in
    /// this class resets it.
    /// </summary>
    private string _token;

    /// <summary>Создать клиент по настройкам подключения.</summary>
    public SailPlayClient(SailPlayConfig config) => _config = config;

    /// <summary>Данные пользователя по телефону.</summary>
    public UserData GetUserInfoByPhone(string phone) => Send<UserData>(Method.GET, "users/info", ("user_phone", phone));
    /// <summary>Данные пользователя по номеру карты.</summary>
    public UserData GetUserInfoByCard(string card) => Send<UserData>(Method.GET, "users/info", ("card", card));
    /// <summary>Теги категории.</summary>
    public List<string> GetCategoryTags(string category) => Send<Answer>(Method.GET, "tags/list", ("category", category)).Tags ?? new List<string>();
    /// <summary>Теги пользователя.</summary>
    public List<string> GetUserTags(string phone, string card) => Send<Answer>(Method.GET, "users/tags/list", User(phone, card)).Tags ?? new List<string>();
    /// <summary>Добавить теги пользователю.</summary>
    public Response AddUserTags(List<string> tags, string phone, string card) => Tags("add", tags, phone, card);
    /// <summary>Удалить теги пользователя.</summary>
    public Response RemoveUserTags(List<string> tags, string phone, string card) => Tags("delete", tags, phone, card);

    /// <summary>Зарегистрировать покупку.</summary>
    public Response NewPurchase(string orderNum, string phone, Dictionary<int, Product> cart, object attributes) =>
        Send<Response>(Method.POST, "purchases/new", ("order_num", orderNum), ("user_phone", phone),
            ("cart", Json(cart)), ("attributes", Json(attributes)));
    /// <summary>Удалить покупку.</summary>
    public Response DeletePurchase(string orderNum) => Send<Response>(Method.POST, "purchases/delete", ("order_num", orderNum));

    /// <summary>
    /// A category sends its parent number as parent_sku, while products send it as category_sku;
    /// all three post to basket/ routes with name and sku.
    /// </summary>
    public IRestResponse AddCategory(string name, string number, string parentNumber) => Basket("add-category", name, number, ("parent_sku", parentNumber));
    public IRestResponse AddProduct(string name, string number, string parentNumber) => Basket("add-product", name, number, ("category_sku", parentNumber));
    public IRestResponse EditProduct(string name, string number, string parentNumber) => Basket("edit-product", name, number, ("category_sku", parentNumber));

    /// <summary>
    /// Cart, attributes and tag lists each travel as a single JSON-encoded parameter value.
    /// </summary>
    private static string Json(object value) => JsonConvert.SerializeObject(value);

    /// <summary>
    /// Card takes precedence: ("123", "") gives ("user_phone", "123"), while any non-empty card
    /// gives ("card", card) and the phone is ignored.
    /// </summary>
    private static (string, object) User(string phone, string card) => string.IsNullOrEmpty(card) ? ("user_phone", phone) : ("card", card);

    /// <summary>
    /// The action becomes part of the route, so "add" posts to users/tags/add; a null tag list is
    /// sent as [].
    /// </summary>
    private Response Tags(string action, List<string> tags, string phone, string card) =>
        Send<Response>(Method.POST, "users/tags/" + action, User(phone, card), ("tags", Json(tags ?? new List<string>())));

    private IRestResponse Basket(string action, string name, string sku, (string, object) parent)
    {
        try
        {
            // The parent tuple follows name and sku; if its value is null, Execute omits it, as
            // for a category without a parent number.
            return Execute(Method.POST, "basket/" + action, true, ("name", name), ("sku", sku), parent);
        }
        catch (Exception e)
        {
            // Failures, including a failed login thrown by Token, become an error RestResponse
            // whose Content is a serialized Response. Its Status defaults to Error and serializes
            // as "error", so callers can parse it like a server reply.
            return new RestResponse { ResponseStatus = ResponseStatus.Error, ErrorMessage = e.Message, Content = Json(new Response { Message = e.Message }) };
        }
    }

    /// <summary>
    /// T must be a Response with a parameterless constructor, so a failure can be reported as a new
    /// T with only Message set and Status left at Error.
    /// </summary>
    private T Send<T>(Method method, string route, params (string, object)[] args) where T : Response, new()
    {
        try
        {
            var response = Execute(method, route, true, args);
            // A completed transport with a body is deserialized whatever the HTTP code, so server
            // errors surface through the JSON status. An empty body falls back to RestSharp's
            // error text or the code, e.g. "HTTP 204".
            return response.ResponseStatus == ResponseStatus.Completed && !string.IsNullOrEmpty(response.Content)
                ? JsonConvert.DeserializeObject<T>(response.Content)
                : new T { Message = response.ErrorMessage ?? $"HTTP {(int)response.StatusCode}" };
        }
        catch (Exception e)
        {
            // Exceptions, including deserialization errors and the login failure from Token, are
            // returned as a Message, so these calls report errors through the returned object
            // instead of throwing.
            return new T { Message = e.Message };
        }
    }

    /// <summary>
    /// auth is false only for the login call in Token, which keeps Token from recursing into
    /// itself.
    /// </summary>
    private IRestResponse Execute(Method method, string route, bool auth, params (string Name, object Value)[] args)
    {
        // The trailing slash is kept: route "users/info" becomes api/v2/users/info/ relative to
        // the configured server.
        var request = new RestRequest($"api/v2/{route}/", method);
        // Token runs before any argument is added, so a login failure throws here and no request
        // is sent.
        if (auth) request.AddParameter("token", Token()).AddParameter("store_department_id", _config.StoreDepartmentId);
        foreach (var arg in args)
            if (arg.Value != null) request.AddParameter(arg.Name, arg.Value);
        // A new RestClient is built for each request against the configured Server.
        return new RestClient(_config.Server).Execute(request);
    }

    private string Token()
    {
        // The lock makes concurrent first calls share one login; later calls return the cached
        // token inside the same lock.
        lock (_lock)
        {
            if (_token != null) return _token;
            var response = Execute(Method.POST, "login", false, ("store_department_id", _config.StoreDepartmentId),
                ("store_department_key", _config.StoreDepartmentKey), ("pin_code", _config.PinCode));
            // A transport exception skips parsing; a parse error from DeserializeObject propagates
            // to Send or Basket, which catch it.
            var answer = response.ErrorException == null ? JsonConvert.DeserializeObject<Answer>(response.Content) : null;
            // Login succeeds only with status ok and a non-empty token; the error message prefers
            // the server's text, then RestSharp's.
            if (answer?.Status != ResponceStatus.Done || string.IsNullOrEmpty(answer.Token))
                throw new InvalidOperationException(answer?.Message ?? response.ErrorMessage ?? "SailPlay login failed");
            // The token is cached only on success, so a failed login is tried again on the next
            // call.
            return _token = answer.Token;
        }
    }

    /// <summary>
    /// Private reply shape covering both login (token) and tag listings (tags); fields absent from
    /// a reply stay null.
    /// </summary>
    private sealed class Answer : Response
    {
        [JsonProperty("token")] public string Token { get; set; }
        [JsonProperty("tags")] public List<string> Tags { get; set; }
    }
}
