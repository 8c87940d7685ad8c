// FitmentApiStub: a stand-in for the real Fitment API, which can't be had here. It serves the
// endpoints Fitment Desk calls from catalog.json beside it, on 127.0.0.1 only, with the API's demo
// mode (the demo key or no key, a daily quota counted in the rate-limit headers, then 429). It
// knows no purchased keys: any other key is refused with 401.
//
//   dotnet run --project stubs/FitmentApiStub [-- --port 5080 --quota 60]
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

const string DemoKey = "fitment_demo_key";
int port = 5080, quota = 60;
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--port") port = int.Parse(args[i + 1]);
    else if (args[i] == "--quota") quota = int.Parse(args[i + 1]);
    else throw new ArgumentException("Unknown option " + args[i] + "; use --port N and --quota N.");
}

JsonNode catalog = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalog.json")))!;
// A blank light-grey 160x100 PNG, the one picture served for every wiper mount.
byte[] placeholderPng = Convert.FromBase64String(
    "iVBORw0KGgoAAAANSUhEUgAAAKAAAABkCAIAAACO1KzYAAAAsUlEQVR42u3RsQkAAAgEsd9/WwsLO9cQCdwEl1SPHhcLAAuwAAuwAAuwAAMWYAEWYAEWYAEGLMACLMACLMACLMCABViABViABViAAQuwAAuwAAuwAAMWYAEWYAEWYAEWYMACLMACLMACLMCABViABViABViAAbsAWIAFWIAFWIAFGLAAC7AAC7AACzBgARZgARZgARZgAQYswAIswAIswAIMWIAFWIAFWIAFGLAAC7DutZCde/6voi2LAAAAAElFTkSuQmCC");

DateTime quotaDay = DateTime.UtcNow.Date;
int used = 0;

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Fitment API stub on http://127.0.0.1:{port}/ (demo quota {quota} a day). Ctrl+C stops it.");

while (true)
{
    HttpListenerContext ctx = await listener.GetContextAsync();
    try
    {
        Handle(ctx);
    }
    catch (Exception ex)
    {
        Console.Error.WriteLine(ex);
        ctx.Response.Abort();
    }
}

void Handle(HttpListenerContext ctx)
{
    HttpListenerRequest req = ctx.Request;
    HttpListenerResponse res = ctx.Response;
    string[] seg = req.Url!.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
    Console.WriteLine($"{req.HttpMethod} {req.Url.PathAndQuery}");

    if (seg is ["assets", "wipers", _])
    {
        res.ContentType = "image/png";
        res.OutputStream.Write(placeholderPng);
        res.Close();
        return;
    }
    if (seg.Length == 0 || seg[0] != "v1")
    {
        Send(res, 404, Error("not found"));
        return;
    }

    string? key = req.Headers["X-Api-Token"];
    if (!string.IsNullOrEmpty(key) && key != DemoKey)
    {
        Send(res, 401, Error("unknown API key"));
        return;
    }

    if (DateTime.UtcNow.Date != quotaDay)
    {
        quotaDay = DateTime.UtcNow.Date;
        used = 0;
    }
    res.AddHeader("X-Demo-Mode", "true");
    res.AddHeader("X-RateLimit-Limit", quota.ToString());
    if (used >= quota)
    {
        res.AddHeader("X-RateLimit-Remaining", "0");
        Send(res, 429, Error("daily demo quota spent"));
        return;
    }
    used++;
    res.AddHeader("X-RateLimit-Remaining", (quota - used).ToString());

    int limit = Math.Clamp(ParseOr(req.QueryString["limit"], 20), 1, 1000);
    int page = Math.Max(1, ParseOr(req.QueryString["page"], 1));
    JsonObject? body = Answer(seg[1..], limit, page);
    if (body == null)
    {
        Send(res, 404, Error("not found"));
        return;
    }
    body["demo_mode"] = true;
    Send(res, 200, body);
}

JsonObject? Answer(string[] s, int limit, int page)
{
    JsonNode? tires = catalog["tires"], moto = catalog["moto_tires"], wipers = catalog["wipers"];
    switch (s)
    {
        case ["meta", "battery-transport-types"]:
            return List(catalog["batteries"]!.AsObject().Select(t => new JsonObject { ["id"] = t.Key, ["name"] = t.Value!["name"]!.DeepClone() }), limit, page, "id", "name");

        case ["tires", "brands"]: return List(Each(tires, "brands"), limit, page, "id", "name");
        case ["tires", "brands", var b, "models"]: return ListOf(ById(Each(tires, "brands"), "id", b), "models", limit, page, "id", "name");
        case ["tires", "models", var m, "years"]: return ListOf(ById(ModelsOf(tires), "id", m), "years", limit, page, "year");
        case ["tires", "models", var m, "years", var y, "modifications"]:
            return ListOf(ById(Each(ById(ModelsOf(tires), "id", m), "years"), "year", y), "modifications", limit, page, "id", "name");
        case ["tires", "modifications", var id]: return Details(ById(ModificationsOf(tires), "id", id));

        case ["moto-tires", "brands"]: return List(Each(moto, "brands"), limit, page, "id", "name");
        case ["moto-tires", "brands", var b, "models"]: return ListOf(ById(Each(moto, "brands"), "id", b), "models", limit, page, "id", "name");
        case ["moto-tires", "models", var m, "years"]: return ListOf(ById(ModelsOf(moto), "id", m), "years", limit, page, "year");
        case ["moto-tires", "models", var m, "years", var y]: return Details(ById(Each(ById(ModelsOf(moto), "id", m), "years"), "year", y));

        case ["wipers", "brands"]: return List(Each(wipers, "brands"), limit, page, "id", "name");
        case ["wipers", "brands", var b, "models"]: return ListOf(ById(Each(wipers, "brands"), "id", b), "models", limit, page, "id", "name");
        case ["wipers", "models", var m, "modifications"]: return ListOf(ById(ModelsOf(wipers), "id", m), "modifications", limit, page, "id", "name");
        case ["wipers", "modifications", var id]: return Details(ById(ModificationsOf(wipers), "id", id));

        case ["batteries", var t, ..] when catalog["batteries"]![t] is JsonNode type:
            switch (s[2..])
            {
                case ["brands"]: return List(Each(type, "brands"), limit, page, "id", "name");
                case ["brands", var b, "models"]: return ListOf(ById(Each(type, "brands"), "id", b), "models", limit, page, "id", "name");
                case ["models", var m, "modifications"]: return ListOf(ById(ModelsOf(type), "id", m), "modifications", limit, page, "id", "name");
                case ["modifications", var id]: return Details(ById(ModificationsOf(type), "id", id));
            }
            return null;
    }
    return null;
}

// The children listed under key, or none.
static IEnumerable<JsonNode> Each(JsonNode? parent, string key) =>
    parent?[key] is JsonArray array ? array.Select(n => n!) : Enumerable.Empty<JsonNode>();

static IEnumerable<JsonNode> ModelsOf(JsonNode? category) => Each(category, "brands").SelectMany(b => Each(b, "models"));

// Modifications hang under a model directly, or under its years for car tyres.
static IEnumerable<JsonNode> ModificationsOf(JsonNode? category) =>
    ModelsOf(category).SelectMany(m => Each(m, "modifications").Concat(Each(m, "years").SelectMany(y => Each(y, "modifications"))));

static JsonNode? ById(IEnumerable<JsonNode> nodes, string key, string value) =>
    nodes.FirstOrDefault(n => n[key]?.ToString() == value);

static JsonObject? ListOf(JsonNode? parent, string key, int limit, int page, params string[] fields) =>
    parent == null ? null : List(Each(parent, key), limit, page, fields);

// One page of the items, each cut down to the fields a list shows.
static JsonObject List(IEnumerable<JsonNode> items, int limit, int page, params string[] fields)
{
    List<JsonNode> all = items.ToList();
    var pageItems = new JsonArray();
    foreach (JsonNode item in all.Skip((page - 1) * limit).Take(limit))
    {
        var shown = new JsonObject();
        foreach (string field in fields) shown[field] = item[field]?.DeepClone();
        pageItems.Add(shown);
    }
    return new JsonObject
    {
        ["items"] = pageItems,
        ["total_pages"] = Math.Max(1, (all.Count + limit - 1) / limit)
    };
}

static JsonObject? Details(JsonNode? holder) => holder?["details"]?.DeepClone().AsObject();

static JsonObject Error(string message) => new JsonObject { ["error"] = message };

static int ParseOr(string? text, int fallback) => int.TryParse(text, out int value) ? value : fallback;

static void Send(HttpListenerResponse res, int status, JsonNode body)
{
    byte[] bytes = Encoding.UTF8.GetBytes(body.ToJsonString());
    res.StatusCode = status;
    res.ContentType = "application/json; charset=utf-8";
    res.OutputStream.Write(bytes);
    res.Close();
}
