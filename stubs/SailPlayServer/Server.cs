// Замена сервера SailPlay для локальных запусков и тестов: те же маршруты API v2, состояние в памяти.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SailPlayServer;

public sealed class SeedUser
{
    [JsonProperty("phone")] public string Phone { get; set; }
    [JsonProperty("card")] public string Card { get; set; }
    [JsonProperty("name")] public string Name { get; set; }
    [JsonProperty("points")] public decimal Points { get; set; }
    [JsonProperty("tags")] public List<string> Tags { get; set; } = new List<string>();
}

public sealed class Server : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly JObject _seed;
    private readonly HashSet<string> _tokens = new HashSet<string>();
    private readonly object _lock = new object();

    public Server(int port, string seedFilePath)
    {
        _seed = JObject.Parse(File.ReadAllText(seedFilePath, Encoding.UTF8));
        Users = _seed["users"]?.ToObject<List<SeedUser>>() ?? new List<SeedUser>();
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
    }

    public Dictionary<string, JObject> Purchases { get; } = new Dictionary<string, JObject>();
    public Dictionary<string, JObject> Categories { get; } = new Dictionary<string, JObject>();
    public Dictionary<string, JObject> Products { get; } = new Dictionary<string, JObject>();
    public List<SeedUser> Users { get; }

    public void Start()
    {
        _listener.Start();
        new Thread(() =>
        {
            while (_listener.IsListening)
            {
                try
                {
                    var context = _listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
                catch (Exception) { }
            }
        }) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        try { _listener.Close(); } catch (Exception) { }
    }

    private void Handle(HttpListenerContext context)
    {
        var code = 200;
        JObject answer;
        try
        {
            var path = context.Request.Url.AbsolutePath.TrimEnd('/') + "/";
            var query = context.Request.RawUrl.Split(new[] { '?' }, 2);
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            var args = Parse((query.Length > 1 ? query[1] : "") + "&" + body);
            lock (_lock) answer = Route(path, args, ref code);
        }
        catch (Exception e)
        {
            code = 500;
            answer = Error(e.Message);
        }
        var bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
        context.Response.StatusCode = code;
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    private static Dictionary<string, string> Parse(string text)
    {
        var args = new Dictionary<string, string>();
        foreach (var pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var parts = pair.Split(new[] { '=' }, 2);
            args[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
        }
        return args;
    }

    private static JObject Ok(object fields = null)
    {
        var answer = new JObject { ["status"] = "ok" };
        if (fields != null) answer.Merge(JObject.FromObject(fields));
        return answer;
    }

    private static JObject Error(string message) => new JObject { ["status"] = "error", ["message"] = message };

    private JObject Route(string path, Dictionary<string, string> args, ref int code)
    {
        string Arg(string name) => args.TryGetValue(name, out var value) && value != "" ? value : null;
        string Seed(string name) => (string)_seed[name];
        if (path == "/api/v2/login/")
        {
            if (Arg("store_department_id") != Seed("store_department_id") || Arg("store_department_key") != Seed("store_department_key")
                || Arg("pin_code") != Seed("pin_code")) return Error("invalid credentials");
            var token = Guid.NewGuid().ToString("N");
            _tokens.Add(token);
            return Ok(new { token });
        }
        var routes = new[] { "users/info", "tags/list", "users/tags/list", "users/tags/add", "users/tags/delete", "purchases/new",
            "purchases/delete", "basket/add-category", "basket/add-product", "basket/edit-product" };
        if (!routes.Any(route => path == $"/api/v2/{route}/"))
        {
            code = 404;
            return Error("unknown route " + path);
        }
        if (!_tokens.Contains(Arg("token") ?? "") || Arg("store_department_id") != Seed("store_department_id")) return Error("invalid token");

        var card = Arg("card");
        var phone = Arg("user_phone");
        var user = Users.FirstOrDefault(u => card != null ? u.Card == card : phone != null && u.Phone == phone);
        var sku = Arg("sku");
        switch (path.Substring("/api/v2/".Length).TrimEnd('/'))
        {
            case "tags/list":
                return Ok(new { tags = _seed["tag_categories"]?[Arg("category") ?? ""] ?? new JArray() });
            case "purchases/new":
                if (Arg("order_num") == null) return Error("order_num is required");
                if (phone != null && user == null) return Error("user not found");
                Purchases[Arg("order_num")] = new JObject
                {
                    ["order_num"] = Arg("order_num"), ["user_phone"] = phone,
                    ["cart"] = JToken.Parse(Arg("cart") ?? "null"), ["attributes"] = JToken.Parse(Arg("attributes") ?? "null")
                };
                return Ok(new { purchase = new { order_num = Arg("order_num") } });
            case "purchases/delete":
                return Purchases.Remove(Arg("order_num") ?? "") ? Ok() : Error("purchase not found");
            case "basket/add-category":
                if (sku == null) return Error("sku is required");
                Categories[sku] = new JObject { ["name"] = Arg("name"), ["sku"] = sku, ["parent_sku"] = Arg("parent_sku") };
                return Ok();
            case "basket/add-product":
            case "basket/edit-product":
                if (sku == null) return Error("sku is required");
                var add = path.Contains("add-product");
                if (add == Products.ContainsKey(sku)) return Error(add ? $"Product with sku {sku} already exist" : "product not found");
                Products[sku] = new JObject { ["name"] = Arg("name"), ["sku"] = sku, ["category_sku"] = Arg("category_sku") };
                return Ok();
        }

        if (user == null) return Error("user not found");
        var tags = JArray.Parse(Arg("tags") ?? "[]").Select(t => (string)t).ToList();
        if (path.Contains("tags/add")) user.Tags.AddRange(tags.Distinct().Where(t => !user.Tags.Contains(t)).ToList());
        if (path.Contains("tags/delete")) user.Tags.RemoveAll(tags.Contains);
        return path.Contains("/tags/") ? Ok(new { tags = user.Tags })
            : Ok(new { name = user.Name, phone = user.Phone, card = user.Card, points = user.Points });
    }
}
