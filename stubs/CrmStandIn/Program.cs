// Stand-in for the outside servers the add-in talks to: the Bitrix24 portal demo.bitrix24.ru (OAuth
// and REST), the amoCRM account demo.amocrm.ru (OAuth, API v4 and the private API), the licence
// server's name license.vendor.example (TLS with this program's own certificate, nothing more) and
// the update feed updates.example. Data lives in memory, seeded from seed.json.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Microsoft.AspNetCore.WebUtilities;

const string Bitrix = "demo.bitrix24.ru:443";
const string Amo = "demo.amocrm.ru:443";
const string Updates = "updates.example:443";

var builder = WebApplication.CreateBuilder(args);
var root = builder.Environment.ContentRootPath;
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(kestrel =>
{
    // Listens only on the loopback address, port 443, with a certificate from the program's own
    // folder. The real hosts are reached over the network with publicly issued certificates, so
    // the add-in reaches this program only when those host names resolve to this machine and the
    // certificate is trusted there.
    kestrel.Listen(IPAddress.Loopback, 443, listen => listen.UseHttps(Path.Combine(root, ".cert", "standin.pfx"), "standin"));
});
var app = builder.Build();

var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(root, "seed.json")), null,
    new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip })!;
var bx = seed["bitrix24"]!.AsObject();
var amo = seed["amocrm"]!.AsObject();
var jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

var bxCodes = new Dictionary<string, (string Client, string User)>();
var bxAccess = new Dictionary<string, (string User, DateTime Expires)>();
var bxRefresh = new Dictionary<string, (string Client, string User)>();
var bxMultiFieldId = 1000;
var amoCodes = new Dictionary<string, (string Client, int User)>();
var amoAccess = new Dictionary<string, (int User, DateTime Expires)>();
var amoRefresh = new Dictionary<string, (string Client, int User)>();
var amoSessions = new Dictionary<string, int>();

// One request at a time: the data and token maps need no further locking.
var gate = new SemaphoreSlim(1);
app.Use(async (context, next) =>
{
    await gate.WaitAsync();
    try { await next(); }
    finally { gate.Release(); }
});

// ---- Update feed ----
app.MapGet("/version.xml", () => Results.Text(File.ReadAllText(Path.Combine(root, "version.xml")), "text/xml", Encoding.UTF8))
    .RequireHost(Updates);

// ---- Bitrix24 ----
app.MapGet("/oauth/authorize/", (HttpRequest req) =>
{
    // Answers with the code as JSON and ignores redirect_uri and state. A real OAuth authorization
    // endpoint asks the user to sign in and consent, then redirects the browser to redirect_uri
    // with the code in its query string.
    if (req.Query["response_type"] != "code" || FindClient(bx, req.Query["client_id"]) == null)
        return Json(Error("invalid_client", "Unknown client"), 400);
    var code = NewToken();
    bxCodes[code] = (req.Query["client_id"]!, (string)bx["current_user"]!);
    return Json(new JsonObject { ["code"] = code });
}).RequireHost(Bitrix);

app.MapGet("/oauth/token/", (HttpRequest req) =>
{
    var q = req.Query;
    var client = FindClient(bx, q["client_id"]);
    if (client == null || (string?)client["client_secret"] != q["client_secret"])
        return Json(Error("invalid_client", "Wrong client_id or client_secret"), 400);
    (string Client, string User) grant;
    if (q["grant_type"] == "authorization_code" && bxCodes.Remove(q["code"].ToString(), out grant) && grant.Client == q["client_id"]) { }
    else if (q["grant_type"] == "refresh_token" && bxRefresh.Remove(q["refresh_token"].ToString(), out grant) && grant.Client == q["client_id"]) { }
    else
        return Json(Error("invalid_grant", "Invalid authorization code or refresh token"), 400);
    var access = NewToken();
    var refresh = NewToken();
    bxAccess[access] = (grant.User, DateTime.UtcNow.AddSeconds(3600));
    bxRefresh[refresh] = grant;
    return Json(new JsonObject
    {
        ["access_token"] = access, ["expires"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600, ["expires_in"] = 3600,
        ["scope"] = q["scope"].ToString(), ["domain"] = "demo.bitrix24.ru", ["client_endpoint"] = "https://demo.bitrix24.ru/rest/",
        ["user_id"] = int.Parse(grant.User), ["refresh_token"] = refresh
    });
}).RequireHost(Bitrix);

// REST methods take their parameters from the query string or a form-encoded body, in PHP's
// bracket notation: filter[EMAIL]=..., select[0]=..., fields[PHONE][0][VALUE]=...
app.MapMethods("/rest/{method}.json", new[] { "GET", "POST" }, async (HttpRequest req, string method) =>
{
    var p = Nest(await ReadParameters(req));
    var token = Str(p["auth"]);
    if (token == null || !bxAccess.TryGetValue(token, out var grant))
        return Json(Error("invalid_token", "The access token provided is invalid."), 401);
    if (grant.Expires < DateTime.UtcNow)
        return Json(Error("expired_token", "The access token provided has expired."), 401);
    var filter = p["filter"] as JsonObject;
    var select = p["select"] as JsonObject;
    var fields = p["fields"] as JsonObject ?? new JsonObject();
    var start = int.TryParse(Str(p["start"]), out var s) && s > 0 ? s : 0;
    // Only these six REST methods exist here. Any other method name gives ERROR_METHOD_NOT_FOUND
    // with status 404, unlike Bitrix24, which offers many more methods.
    switch (method)
    {
        case "user.current":
            return Json(new JsonObject { ["result"] = Arr(bx, "users").First(u => Str(u!["ID"]) == grant.User)!.DeepClone() });
        case "crm.contact.list":
            return BitrixList(Arr(bx, "contacts"), filter, select, start);
        case "crm.company.list":
            return BitrixList(Arr(bx, "companies"), filter, select, start);
        case "crm.deal.list":
            return BitrixList(Arr(bx, "deals"), filter, select, start);
        case "crm.activity.list":
            return BitrixList(Arr(bx, "activities"), filter, select, start);
        case "crm.contact.add":
            return BitrixAdd(Arr(bx, "contacts"), fields, grant.User);
        case "crm.company.add":
            return BitrixAdd(Arr(bx, "companies"), fields, grant.User);
    }
    return Json(Error("ERROR_METHOD_NOT_FOUND", "Method not found!"), 404);
}).RequireHost(Bitrix);

// Filter keys are matched by plain equality only. Bitrix24 reads prefixes on filter keys, such as
// ">=", "%" or "!", as operators. Here such a prefix stays part of a field name that no item has,
// so a filter like filter[>=DATE_CREATE] matches nothing.
IResult BitrixList(JsonArray items, JsonObject? filter, JsonObject? select, int start)
{
    // A multi-field (EMAIL, PHONE) matches when any of its values equals the filter, ignoring case.
    var hits = items.Select(i => i!.AsObject()).Where(i => filter == null || filter.All(f => i[f.Key] is JsonArray multi
        ? multi.Any(m => string.Equals(Str(m!["VALUE"]), Str(f.Value), StringComparison.OrdinalIgnoreCase))
        : Str(i[f.Key]) == Str(f.Value))).ToList();
    var page = hits.Skip(start).Take(50).Select(i => select == null || select.Count == 0
        ? i.DeepClone()
        : new JsonObject(select.Select(f => KeyValuePair.Create(Str(f.Value)!, i[Str(f.Value)!]?.DeepClone()))));
    var answer = new JsonObject { ["result"] = new JsonArray(page.ToArray()), ["total"] = hits.Count };
    if (start + 50 < hits.Count)
        answer["next"] = start + 50;
    return Json(answer);
}

IResult BitrixAdd(JsonArray items, JsonObject fields, string user)
{
    var id = items.Select(i => int.Parse(Str(i!["ID"])!)).DefaultIfEmpty(0).Max() + 1;
    var item = new JsonObject { ["ID"] = id.ToString() };
    foreach (var (key, value) in fields)
    {
        // fields[PHONE][0][VALUE] arrives as {"PHONE": {"0": {"VALUE": ...}}}.
        item[key] = value is JsonObject multi
            ? new JsonArray(multi.Select(m => (JsonNode)new JsonObject
            {
                ["ID"] = (bxMultiFieldId++).ToString(), ["VALUE_TYPE"] = m.Value!["VALUE_TYPE"]?.DeepClone() ?? "WORK",
                ["VALUE"] = m.Value!["VALUE"]?.DeepClone(), ["TYPE_ID"] = key
            }).ToArray())
            : value?.DeepClone();
    }
    item["ASSIGNED_BY_ID"] ??= user;
    item["CREATED_BY_ID"] = user;
    // DATE_CREATE is written in local time as month/day/year with no offset. Bitrix24 returns
    // dates in ISO 8601 with a time-zone offset, so a parser written for one format will not read
    // the other.
    item["DATE_CREATE"] = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
    items.Add(item);
    return Json(new JsonObject { ["result"] = id });
}

// ---- amoCRM: OAuth ----
// GET /oauth stands in for the user's consent in the browser: it hands out the code directly.
app.MapGet("/oauth", (HttpRequest req) =>
{
    if (FindClient(amo, req.Query["client_id"]) == null)
        return Json(Error("invalid_client", "Unknown client"), 400);
    var code = NewToken();
    amoCodes[code] = (req.Query["client_id"]!, (int)amo["current_user_id"]!);
    return Json(new JsonObject { ["code"] = code });
}).RequireHost(Amo);

app.MapPost("/oauth2/access_token", async (HttpRequest req) =>
{
    JsonNode? body;
    try { body = JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync()); }
    catch (JsonException) { body = null; }
    var clientId = Str(body?["client_id"]);
    var client = FindClient(amo, clientId);
    if (client == null || Str(client["client_secret"]) != Str(body!["client_secret"]))
        return Json(AmoError(400, "Client authentication failed"), 400);
    (string Client, int User) grant;
    var grantType = Str(body["grant_type"]);
    // The request's redirect_uri is neither read nor checked, unlike amoCRM, which requires it to
    // match the integration's redirect address.
    if (grantType == "authorization_code" && amoCodes.Remove(Str(body["code"]) ?? "", out grant) && grant.Client == clientId) { }
    else if (grantType == "refresh_token" && amoRefresh.Remove(Str(body["refresh_token"]) ?? "", out grant) && grant.Client == clientId) { }
    else
        return Json(AmoError(400, "Authorization code or refresh token is invalid"), 400);
    var access = NewToken();
    var refresh = NewToken();
    amoAccess[access] = (grant.User, DateTime.UtcNow.AddSeconds(86400));
    amoRefresh[refresh] = grant;
    return Json(new JsonObject { ["token_type"] = "Bearer", ["expires_in"] = 86400, ["access_token"] = access, ["refresh_token"] = refresh });
}).RequireHost(Amo);

int? AmoUser(HttpRequest req, bool sessionToo)
{
    var header = req.Headers.Authorization.ToString();
    if (header.StartsWith("Bearer ") && amoAccess.TryGetValue(header[7..], out var grant) && grant.Expires > DateTime.UtcNow)
        return grant.User;
    if (sessionToo && req.Cookies.TryGetValue("session_id", out var session) && amoSessions.TryGetValue(session, out var user))
        return user;
    return null;
}

// ---- amoCRM: API v4 (bearer token) ----
var v4 = app.MapGroup("/api/v4").RequireHost(Amo).AddEndpointFilter(async (context, next) =>
{
    var user = AmoUser(context.HttpContext.Request, false);
    if (user == null)
        return Json(AmoError(401, "Unauthorized"), 401);
    context.HttpContext.Items["user"] = user.Value;
    return await next(context);
});

v4.MapGet("/account", (HttpContext context) =>
{
    var account = amo["account"]!.DeepClone().AsObject();
    account["current_user_id"] = (int)context.Items["user"]!;
    return Json(account);
});

v4.MapGet("/leads/pipelines", () =>
    Json(new JsonObject { ["_total_items"] = Arr(amo, "pipelines").Count, ["_embedded"] = new JsonObject { ["pipelines"] = Arr(amo, "pipelines").DeepClone() } }));

v4.MapGet("/contacts/custom_fields", () =>
    Json(new JsonObject { ["_total_items"] = Arr(amo, "custom_fields").Count, ["_page"] = 1, ["_embedded"] = new JsonObject { ["custom_fields"] = Arr(amo, "custom_fields").DeepClone() } }));

// filter[custom_fields_values][<field id>][]=<text>: contacts with a value of that field containing the text.
v4.MapGet("/contacts", (HttpRequest req) =>
{
    var filters = req.Query.Where(q => q.Key.StartsWith("filter[custom_fields_values]["))
        .Select(q => (Field: int.Parse(q.Key.Split('[')[2].TrimEnd(']')), Texts: q.Value)).ToList();
    var hits = Arr(amo, "contacts").Where(c => filters.All(f => f.Texts.Any(text =>
        FieldValues(c!, f.Field).Any(v => v.Contains(text!, StringComparison.OrdinalIgnoreCase)))));
    return AmoList(req, "contacts", hits!, c => AmoContact(c, req));
});

v4.MapGet("/contacts/{id:int}", (HttpRequest req, int id) =>
    Find(amo, "contacts", id) is JsonObject contact ? Json(AmoContact(contact, req)) : Results.NoContent());

v4.MapPost("/contacts", async (HttpContext context) =>
{
    if (await ReadJsonArray(context.Request) is not JsonArray body)
        return Json(AmoError(400, "Request body must be a JSON array"), 400);
    var created = new JsonArray();
    foreach (var item in body)
    {
        var contact = NewAmoEntity(Arr(amo, "contacts"), item!, (int)context.Items["user"]!);
        var values = item!["custom_fields_values"] as JsonArray;
        contact["custom_fields_values"] = values == null || values.Count == 0 ? null : new JsonArray(values.Select(v => (JsonNode)AmoFieldValues(v!)).ToArray());
        contact["_embedded"] = new JsonObject { ["leads"] = new JsonArray(), ["companies"] = new JsonArray() };
        created.Add(new JsonObject { ["id"] = contact["id"]!.DeepClone(), ["request_id"] = (created.Count).ToString() });
    }
    return Json(new JsonObject { ["_embedded"] = new JsonObject { ["contacts"] = created } });
});

v4.MapPost("/contacts/{id:int}/link", async (HttpRequest req, int id) =>
{
    if (Find(amo, "contacts", id) is not JsonObject contact)
        return Json(AmoError(404, "Contact not found"), 404);
    if (await ReadJsonArray(req) is not JsonArray body)
        return Json(AmoError(400, "Request body must be a JSON array"), 400);
    var links = new JsonArray();
    foreach (var link in body)
    {
        var type = Str(link!["to_entity_type"]);
        var toId = (int?)link["to_entity_id"] ?? 0;
        if ((type != "companies" && type != "leads") || Find(amo, type, toId) == null)
            return Json(AmoError(400, "Unknown entity to link"), 400);
        var linked = contact["_embedded"]![type]!.AsArray();
        // A contact has one company: linking another replaces it.
        if (type == "companies")
            linked.Clear();
        if (!linked.Any(l => (int)l!["id"]! == toId))
            linked.Add(new JsonObject { ["id"] = toId });
        links.Add(new JsonObject { ["entity_id"] = id, ["entity_type"] = "contacts", ["to_entity_id"] = toId, ["to_entity_type"] = type, ["metadata"] = null });
    }
    return Json(new JsonObject { ["_total_items"] = links.Count, ["_embedded"] = new JsonObject { ["links"] = links } });
});

v4.MapGet("/companies/{id:int}", (int id) =>
    Find(amo, "companies", id) is JsonObject company ? Json(company.DeepClone()) : Results.NoContent());

v4.MapGet("/companies", (HttpRequest req) =>
{
    var name = req.Query["filter[name]"];
    return AmoList(req, "companies", Arr(amo, "companies").Where(c => name.Count == 0 || Str(c!["name"]) == name)!, c => c.DeepClone());
});

v4.MapPost("/companies", async (HttpContext context) =>
{
    if (await ReadJsonArray(context.Request) is not JsonArray body)
        return Json(AmoError(400, "Request body must be a JSON array"), 400);
    var created = new JsonArray();
    foreach (var item in body)
    {
        var company = NewAmoEntity(Arr(amo, "companies"), item!, (int)context.Items["user"]!);
        // Posted custom_fields_values of a company are discarded and stored as null. amoCRM keeps
        // them for companies as it does for contacts.
        company["custom_fields_values"] = null;
        created.Add(new JsonObject { ["id"] = company["id"]!.DeepClone(), ["request_id"] = (created.Count).ToString() });
    }
    return Json(new JsonObject { ["_embedded"] = new JsonObject { ["companies"] = created } });
});

v4.MapGet("/leads", (HttpRequest req) =>
{
    // Only filter[id] is honoured. Any other lead filter that amoCRM accepts is ignored, so such a
    // request returns every lead instead of a narrowed list.
    var ids = QueryInts(req, "filter[id]");
    return AmoList(req, "leads", Arr(amo, "leads").Where(l => ids.Count == 0 || ids.Contains((int)l!["id"]!))!, l => l.DeepClone());
});

v4.MapGet("/tasks", (HttpRequest req) =>
{
    var type = req.Query["filter[entity_type]"];
    var ids = QueryInts(req, "filter[entity_id]");
    return AmoList(req, "tasks", Arr(amo, "tasks").Where(t => (type.Count == 0 || Str(t!["entity_type"]) == type)
        && (ids.Count == 0 || ids.Contains((int)t!["entity_id"]!)))!, t => t.DeepClone());
});

// ---- amoCRM: private API (session cookie from auth.php, or a bearer token) ----
app.MapPost("/private/api/auth.php", async (HttpContext context) =>
{
    var form = await ReadParameters(context.Request);
    var user = Arr(amo, "users").FirstOrDefault(u => Str(u!["login"]) == form.GetValueOrDefault("USER_LOGIN")
        && Str(u!["api_hash"]) == form.GetValueOrDefault("USER_HASH"));
    if (user != null)
    {
        var session = NewToken();
        amoSessions[session] = (int)user["id"]!;
        context.Response.Cookies.Append("session_id", session, new CookieOptions { Path = "/", HttpOnly = true });
    }
    return Xml(new XElement("root", new XElement("auth", user != null ? "true" : "false")));
}).RequireHost(Amo);

app.MapPost("/private/api/contact_detail.php", async (HttpRequest req) =>
{
    if (AmoUser(req, true) == null)
        return Xml(new XElement("root", new XElement("error", "Unauthorized")), 401);
    var form = await ReadParameters(req);
    if (Find(amo, "contacts", int.TryParse(form.GetValueOrDefault("ID"), out var id) ? id : 0) is not JsonObject contact)
        return Results.NoContent();
    var company = contact["_embedded"]!["companies"]!.AsArray().Select(c => Find(amo, "companies", (int)c!["id"]!)).FirstOrDefault();
    var phones = (contact["custom_fields_values"] as JsonArray ?? new JsonArray()).Where(f => Str(f!["field_code"]) == "PHONE")
        .SelectMany(f => f!["values"]!.AsArray());
    return Xml(new XElement("root", new XElement("contact",
        new XElement("id", (int)contact["id"]!),
        new XElement("name", Str(contact["name"])),
        new XElement("position", FieldValues(contact, "POSITION").FirstOrDefault()),
        new XElement("company_id", company?["id"]?.ToString()),
        new XElement("company_name", Str(company?["name"])),
        new XElement("emails", FieldValues(contact, "EMAIL").Select(e => new XElement("email", new XElement("value", e)))),
        new XElement("phones", phones.Select(p => new XElement("phone", new XElement("value", Str(p!["value"])), new XElement("type", Str(p["enum_code"]))))),
        new XElement("leads", contact["_embedded"]!["leads"]!.AsArray().Select(l => new XElement("lead", (int)l!["id"]!))))));
}).RequireHost(Amo);

// Leads of the contacts that have the queried e-mail address.
app.MapGet("/private/api/v2/json/leads/list", (HttpRequest req) =>
{
    if (AmoUser(req, true) == null)
        return Json(AmoError(401, "Unauthorized"), 401);
    var query = req.Query["query"].ToString();
    var leadIds = Arr(amo, "contacts").Where(c => FieldValues(c!, "EMAIL").Any(e => string.Equals(e, query, StringComparison.OrdinalIgnoreCase)))
        .SelectMany(c => c!["_embedded"]!["leads"]!.AsArray().Select(l => (int)l!["id"]!)).ToHashSet();
    var leads = Arr(amo, "leads").Where(l => leadIds.Contains((int)l!["id"]!)).Select(l => (JsonNode)new JsonObject
    {
        ["id"] = l!["id"]!.DeepClone(), ["name"] = l["name"]?.DeepClone(), ["price"] = l["price"]?.DeepClone(),
        ["responsible_user_id"] = l["responsible_user_id"]?.DeepClone(), ["status_id"] = l["status_id"]?.DeepClone(),
        ["date_create"] = l["created_at"]?.DeepClone(), ["last_modified"] = l["updated_at"]?.DeepClone()
    }).ToArray();
    if (leads.Length == 0)
        return Results.NoContent();
    return Json(new JsonObject { ["response"] = new JsonObject { ["leads"] = new JsonArray(leads) } });
}).RequireHost(Amo);

JsonObject AmoContact(JsonObject contact, HttpRequest req)
{
    var copy = contact.DeepClone().AsObject();
    if (!req.Query["with"].ToString().Split(',').Contains("leads"))
        copy["_embedded"]!.AsObject().Remove("leads");
    return copy;
}

JsonObject NewAmoEntity(JsonArray items, JsonNode request, int user)
{
    var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    var entity = new JsonObject
    {
        ["id"] = items.Select(i => (int)i!["id"]!).DefaultIfEmpty(0).Max() + 1,
        ["name"] = request["name"]?.DeepClone() ?? "",
        ["responsible_user_id"] = request["responsible_user_id"]?.DeepClone() ?? user,
        ["created_by"] = user, ["created_at"] = now, ["updated_at"] = now, ["account_id"] = amo["account"]!["id"]!.DeepClone()
    };
    items.Add(entity);
    return entity;
}

// A posted {field_id, values:[{value, enum_id?}]} as amoCRM stores it: with the field's code and
// each value's enum code (the field's first enum when none is given).
JsonObject AmoFieldValues(JsonNode posted)
{
    var fieldId = (int)posted["field_id"]!;
    var field = Arr(amo, "custom_fields").FirstOrDefault(f => (int)f!["id"]! == fieldId);
    var enums = field?["enums"] as JsonArray;
    var values = (posted["values"] as JsonArray ?? new JsonArray()).Select(v =>
    {
        var value = new JsonObject { ["value"] = v!["value"]?.DeepClone() };
        if (enums != null && enums.Count > 0)
        {
            var chosen = enums.FirstOrDefault(e => (int)e!["id"]! == ((int?)v["enum_id"] ?? 0)) ?? enums[0]!;
            value["enum_id"] = chosen["id"]!.DeepClone();
            value["enum_code"] = chosen["value"]!.DeepClone();
        }
        return (JsonNode)value;
    });
    return new JsonObject
    {
        ["field_id"] = fieldId, ["field_name"] = field?["name"]?.DeepClone(), ["field_code"] = field?["code"]?.DeepClone(),
        ["field_type"] = field?["type"]?.DeepClone(), ["values"] = new JsonArray(values.ToArray())
    };
}

IEnumerable<string> FieldValues(JsonNode contact, object field) =>
    (contact["custom_fields_values"] as JsonArray ?? new JsonArray())
        .Where(f => field is int id ? (int)f!["field_id"]! == id : Str(f!["field_code"]) == (string)field)
        .SelectMany(f => f!["values"]!.AsArray().Select(v => Str(v!["value"]) ?? ""));

// amoCRM pages lists (page, limit up to 250) and answers an empty one with 204 and no body.
IResult AmoList(HttpRequest req, string name, IEnumerable<JsonNode> hits, Func<JsonObject, JsonNode> shape)
{
    var page = int.TryParse(req.Query["page"], out var p) && p > 0 ? p : 1;
    var limit = int.TryParse(req.Query["limit"], out var l) && l > 0 ? Math.Min(l, 250) : 50;
    var items = hits.Skip((page - 1) * limit).Take(limit).Select(h => shape(h.AsObject())).ToArray();
    if (items.Length == 0)
        return Results.NoContent();
    return Json(new JsonObject { ["_page"] = page, ["_embedded"] = new JsonObject { [name] = new JsonArray(items) } });
}

// filter[x]=1 and filter[x][]=1&filter[x][]=2 alike.
HashSet<int> QueryInts(HttpRequest req, string key) =>
    req.Query[key].Concat(req.Query[key + "[]"]).Select(v => int.TryParse(v, out var n) ? n : -1).ToHashSet();

JsonArray Arr(JsonObject store, string name) => store[name]!.AsArray();

JsonObject? Find(JsonObject store, string name, int id) => Arr(store, name).FirstOrDefault(i => (int)i!["id"]! == id)?.AsObject();

JsonNode? FindClient(JsonObject store, string? clientId) => Arr(store, "clients").FirstOrDefault(c => Str(c!["client_id"]) == clientId);

IResult Json(JsonNode node, int status = 200) =>
    Results.Text(node.ToJsonString(jsonOptions), "application/json", Encoding.UTF8, status);

app.Run();

static IResult Xml(XElement root, int status = 200) =>
    Results.Text(root.ToString(SaveOptions.DisableFormatting), "text/xml", Encoding.UTF8, status);

static JsonObject Error(string error, string description) =>
    new JsonObject { ["error"] = error, ["error_description"] = description };

static JsonObject AmoError(int status, string title) =>
    new JsonObject { ["title"] = title, ["status"] = status };

// Codes and tokens here are 40 lowercase hex characters. amoCRM issues access tokens as JWTs, so
// code that reads claims from the token finds none here.
static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();

static string? Str(JsonNode? node) =>
    node is JsonValue value ? (value.TryGetValue<string>(out var s) ? s : value.ToJsonString()) : null;

static async Task<Dictionary<string, string>> ReadParameters(HttpRequest req)
{
    var parameters = req.Query.ToDictionary(q => q.Key, q => q.Value.ToString());
    foreach (var (key, value) in QueryHelpers.ParseQuery(await new StreamReader(req.Body).ReadToEndAsync()))
        parameters[key] = value.ToString();
    return parameters;
}

static async Task<JsonArray?> ReadJsonArray(HttpRequest req)
{
    try { return JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync()) as JsonArray; }
    catch (JsonException) { return null; }
}

// "fields[PHONE][0][VALUE]" = "x" becomes {"fields": {"PHONE": {"0": {"VALUE": "x"}}}}.
static JsonObject Nest(Dictionary<string, string> parameters)
{
    var top = new JsonObject();
    foreach (var (key, value) in parameters)
    {
        var parts = key.Replace("]", "").Split('[');
        var node = top;
        foreach (var part in parts[..^1])
            node = node[part] as JsonObject ?? (JsonObject)(node[part] = new JsonObject())!;
        node[parts[^1]] = value;
    }
    return top;
}
