// Stand-in for the app's backend: the server the app calls through Service.ThinItemManager.
// One route, GET /api/thinItems/{key}: the key is "<code>❖<arg1>❖…", the answer {"Id": "...", "name": "..."}
// (see Codes.cs). Listens on MYVEHICLES_URLS (default http://127.0.0.1:5080) and keeps its SQLite file at
// MYVEHICLES_DB (default ./myvehicles.db), which is created from schema.sql + seed.sql when absent.
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;

var builder = WebApplication.CreateBuilder(args);
string urls = Environment.GetEnvironmentVariable("MYVEHICLES_URLS") is { Length: > 0 } u ? u : "http://127.0.0.1:5080";
builder.WebHost.UseUrls(urls);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

string dbPath = Path.GetFullPath(Environment.GetEnvironmentVariable("MYVEHICLES_DB") is { Length: > 0 } d ? d : "myvehicles.db");
string connString = new SqliteConnectionStringBuilder { DataSource = dbPath }.ToString();
CreateIfAbsent();

const string Prefix = "/api/thinItems/";
app.MapGet("/api/thinItems/{*key}", (HttpContext ctx) =>
{
    // The raw request target, so that %2F, %3F and the like in free text are decoded exactly once.
    string raw = ctx.Features.Get<IHttpRequestFeature>()?.RawTarget ?? "";
    int at = raw.IndexOf(Prefix, StringComparison.OrdinalIgnoreCase);
    string key = Uri.UnescapeDataString(at >= 0 ? raw[(at + Prefix.Length)..] : "");
    string[] parts = key.Split('❖');
    Reply reply;
    try
    {
        using var conn = new SqliteConnection(connString);
        conn.Open();
        reply = new Codes(conn).Run(parts);
    }
    catch (Exception e)
    {
        app.Logger.LogError(e, "key {Key} failed", key);
        reply = new Reply(null, "[]", 500);
    }
    if (reply.Status == 404) app.Logger.LogWarning("unknown code, key {Key}", key);
    string body = JsonConvert.SerializeObject(new { reply.Id, reply.name });
    return Results.Text(body, "application/json; charset=utf-8", statusCode: reply.Status);
});

app.Run();

void CreateIfAbsent()
{
    if (File.Exists(dbPath)) return;
    Directory.CreateDirectory(Path.GetDirectoryName(dbPath)!);
    try
    {
        using var conn = new SqliteConnection(connString);
        conn.Open();
        using var tx = conn.BeginTransaction();
        foreach (var file in new[] { "schema.sql", "seed.sql" })
        {
            using var cmd = conn.CreateCommand();
            cmd.Transaction = tx;
            cmd.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file));
            cmd.ExecuteNonQuery();
        }
        tx.Commit();
    }
    catch
    {
        SqliteConnection.ClearAllPools();
        File.Delete(dbPath);
        throw;
    }
}
