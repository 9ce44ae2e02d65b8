// Stand-in for the event server that the services in 003 call, run on this machine.
// Every reply is computed from data.json (loaded from the output folder) and from what was
// posted since the start; changes live in memory only, data.json is never written.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

//THESE MUST BE EQUAL TO THE APP
const string PRIVATE_KEY = "{PRIVATE_KEY_PLACEHOLDER}";
const string PASSWORD_SECRET = "{PASSWORD_SECRET_PLACEHOLDER}";
const int PAGE_SIZE = 50;

var jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
var users = data["users"].AsArray();
var accounts = data["accounts"].AsArray();
var events = data["events"].AsArray();
var registrations = data["registrations"].AsArray();
var statement = data["statement"].AsArray();
var startTime = DateTime.Now;
var changeTimes = new Dictionary<int, DateTime>();
var sync = new object();

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
var app = builder.Build();

Endpoint("/auth.php", false, (user, fields) =>
{
    if (user == null)
    {
        return Json(new JsonObject { ["code"] = 1, ["message"] = "Usuário ou senha inválidos." });
    }
    var account = accounts.First(a => (int)a["id"] == (int)user["account"]);
    return Json(new JsonObject
    {
        ["code"] = 0,
        ["token"] = (string)account["token"],
        ["account"] = (int)account["id"],
        ["message"] = null,
    });
});

Endpoint("/getevents.php", true, (user, fields) =>
{
    var account = accounts.FirstOrDefault(a => a["id"].ToString() == fields.GetValueOrDefault("account"));
    if (account == null || (string)account["token"] != fields.GetValueOrDefault("token"))
    {
        return Forbidden();
    }
    var list = events.Where(e => (int)e["account_id"] == (int)account["id"]).Select(e => (JsonNode)EventWithCounts(e));
    return Json(new JsonArray(list.ToArray()));
});

Endpoint("/geteventdetails.php", true, (user, fields) =>
{
    var ev = EventOf(fields);
    if (ev == null)
    {
        return Forbidden();
    }
    var eventId = (int)ev["id"];
    var detail = EventWithCounts(ev);
    foreach (var listName in new[] { "categories", "options", "activities", "attributes" })
    {
        var list = new JsonArray();
        foreach (var item in ev[listName].AsArray())
        {
            var child = item.DeepClone().AsObject();
            child["EventId"] = eventId;
            if (listName == "activities")
            {
                var regs = RegistrationsOf(eventId)
                    .Where(r => r["activities"].AsArray().Any(a => (int)a["id"] == (int)item["id"]))
                    .ToList();
                child["registration_total_count"] = regs.Count;
                child["registration_confirmed_count"] = regs.Count(IsConfirmed);
            }
            list.Add(child);
        }
        detail[listName] = list;
    }
    return Json(detail);
});

Endpoint("/geteventregistrations.php", true, (user, fields) =>
{
    var ev = EventOf(fields);
    if (ev == null)
    {
        return Forbidden();
    }
    var regs = RegistrationsOf((int)ev["id"]).OrderBy(r => (int)r["id"]).AsEnumerable();
    if (int.TryParse(fields.GetValueOrDefault("registration_id"), out var registrationId))
    {
        regs = regs.Where(r => (int)r["id"] == registrationId);
    }
    if (DateTime.TryParse(fields.GetValueOrDefault("after"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var after))
    {
        regs = regs.Where(r => changeTimes.GetValueOrDefault((int)r["id"], startTime) > after);
    }
    var page = int.TryParse(fields.GetValueOrDefault("page"), out var p) && p > 1 ? p : 1;
    var list = regs.Skip((page - 1) * PAGE_SIZE).Take(PAGE_SIZE).Select(r => (JsonNode)RegistrationReply(r));
    return Json(new JsonArray(list.ToArray()));
});

Endpoint("/post.php", true, (user, fields) =>
{
    if (fields.GetValueOrDefault("action") != "registration")
    {
        return PostReply(1, "Ação inválida.");
    }
    JsonArray rows;
    try
    {
        rows = JsonNode.Parse(fields.GetValueOrDefault("data") ?? "") as JsonArray;
    }
    catch (JsonException)
    {
        rows = null;
    }
    if (rows == null || rows.Any(row => row is not JsonObject))
    {
        return PostReply(1, "Dados inválidos.");
    }
    foreach (var row in rows.Select(r => r.AsObject()))
    {
        if (row["participation"] is not JsonValue pv || !pv.TryGetValue<bool>(out var participation))
        {
            continue;
        }
        if (row.ContainsKey("unique_key"))
        {
            var key = row["unique_key"]?.ToString();
            var reg = registrations.FirstOrDefault(r => r["activities"].AsArray().Any(a => (string)a["uniquekey"] == key));
            if (reg == null)
            {
                continue;
            }
            var activity = reg["activities"].AsArray().First(a => (string)a["uniquekey"] == key);
            activity["participation"] = participation;
            if ((int)activity["id"] == (int?)reg["main_activity_id"])
            {
                reg["participation"] = participation;
            }
            changeTimes[(int)reg["id"]] = DateTime.Now;
        }
        else if (row["id"] is JsonValue iv && iv.TryGetValue<int>(out var id))
        {
            var reg = registrations.FirstOrDefault(r => (int)r["id"] == id);
            if (reg == null)
            {
                continue;
            }
            reg["participation"] = participation;
            changeTimes[id] = DateTime.Now;
        }
    }
    return PostReply(0, "Dados recebidos.");
});

Endpoint("/geteventstatement.php", true, (user, fields) =>
{
    var ev = EventOf(fields);
    if (ev == null)
    {
        return Forbidden();
    }
    var eventId = (int)ev["id"];
    var details = statement.Where(s => (int?)s["event_id"] == eventId).Select(s => s.DeepClone()).ToArray();
    var summary = new JsonArray();
    foreach (var group in details.GroupBy(s => ((int?)s["kind_id"], (bool?)s["done"] == true)))
    {
        var (kindId, done) = group.Key;
        summary.Add(new JsonObject
        {
            ["uniquekey"] = $"{eventId};{kindId};{(done ? 0 : 1)}",
            ["eventi_id"] = eventId,
            ["kind"] = (string)group.First()["kind"],
            ["kind_id"] = kindId,
            ["done"] = done,
            ["count"] = group.Count(),
            ["amount"] = group.Sum(s => (decimal?)s["amount"] ?? 0m),
        });
    }
    return Json(new JsonObject { ["details"] = new JsonArray(details), ["summary"] = summary });
});

Endpoint("/dump.php", false, (user, fields) =>
{
    Console.WriteLine($"[dump] {fields.GetValueOrDefault("login")}: {fields.GetValueOrDefault("data")}");
    return Results.Ok();
});

app.Run();

// Maps a path for GET and POST alike; fields come from the query string and the form, and a
// secured endpoint answers 401 unless the AuthorizationToken header is valid.
void Endpoint(string path, bool secured, Func<JsonNode, Dictionary<string, string>, IResult> handler)
{
    app.Map(path, async (HttpContext context) =>
    {
        var fields = new Dictionary<string, string>();
        if (context.Request.HasFormContentType)
        {
            foreach (var field in await context.Request.ReadFormAsync())
            {
                fields[field.Key] = field.Value.ToString();
            }
        }
        foreach (var field in context.Request.Query)
        {
            fields[field.Key] = field.Value.ToString();
        }
        lock (sync)
        {
            var user = UserOf(context.Request.Headers["AuthorizationToken"].ToString());
            if (secured && user == null)
            {
                return Json(new JsonObject { ["code"] = 401, ["message"] = "Acesso não autorizado." }, 401);
            }
            return handler(user, fields);
        }
    });
}

// The user named in a valid token: three parts, matching signature, and the payload's pwd equal
// to the HMAC of that user's password, as Authentication.GetAccessToken builds it.
JsonNode UserOf(string token)
{
    var parts = token.Split('.');
    if (parts.Length != 3 || Hmac(parts[0] + "." + parts[1], PRIVATE_KEY) != parts[2])
    {
        return null;
    }
    try
    {
        var payload = JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(parts[1])));
        var user = users.FirstOrDefault(u => (string)u["user"] == (string)payload["user"]);
        var secret = user == null ? null : Hmac(Base64((string)user["password"]), Base64(PASSWORD_SECRET));
        return secret != null && secret == (string)payload["pwd"] ? user : null;
    }
    catch (Exception)
    {
        return null;
    }
}

string Hmac(string value, string key)
{
    return Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(value)));
}

string Base64(string value)
{
    return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
}

// The event named by eventid, when token is that event's token.
JsonNode EventOf(Dictionary<string, string> fields)
{
    var ev = events.FirstOrDefault(e => e["id"].ToString() == fields.GetValueOrDefault("eventid"));
    return ev != null && (string)ev["token"] == fields.GetValueOrDefault("token") ? ev : null;
}

IEnumerable<JsonNode> RegistrationsOf(int eventId)
{
    return registrations.Where(r => (int)r["event_id"] == eventId);
}

bool IsConfirmed(JsonNode registration)
{
    return (string)registration["status_id"] is "P" or "I";
}

// The event's own fields (no nested lists) plus the registration counts by status.
JsonObject EventWithCounts(JsonNode ev)
{
    var result = new JsonObject();
    foreach (var property in ev.AsObject().Where(property => property.Value is not JsonArray))
    {
        result[property.Key] = property.Value?.DeepClone();
    }
    var regs = RegistrationsOf((int)ev["id"]).ToList();
    var confirmed = regs.Count(IsConfirmed);
    var canceled = regs.Count(r => (string)r["status_id"] == "C");
    result["registration_total_count"] = regs.Count;
    result["registration_confirmed_count"] = confirmed;
    result["registration_pending_count"] = regs.Count - confirmed - canceled;
    result["registration_canceled_count"] = canceled;
    return result;
}

// A copy of the registration with registration_id (and the billing's event_id) set on its children.
JsonObject RegistrationReply(JsonNode registration)
{
    var result = registration.DeepClone().AsObject();
    var id = (int)registration["id"];
    foreach (var child in result["activities"].AsArray().Concat(result["attributes"].AsArray()))
    {
        child["registration_id"] = id;
    }
    if (result["billing_information"] is JsonObject billing)
    {
        billing["registration_id"] = id;
        billing["event_id"] = (int)registration["event_id"];
    }
    return result;
}

IResult Json(JsonNode node, int status = 200)
{
    return Results.Text(node.ToJsonString(jsonOptions), "application/json", Encoding.UTF8, status);
}

IResult Forbidden()
{
    return Json(new JsonObject { ["code"] = 403, ["message"] = "Token inválido." }, 403);
}

IResult PostReply(int code, string message)
{
    return Json(new JsonObject { ["result"] = code, ["code"] = code, ["message"] = message });
}
