/*
 * Starts the backend as a child dotnet process on a free loopback port and points it at a temp
 * folder for its settings, properties and SQLite database. The fixture is shared by every test
 * class in the "app" collection. The constructor sets process-wide environment variables first,
 * then picks the port and calls StartServer, which blocks until an HTTP probe succeeds. Tests can
 * call StopServer and StartServer mid-test to cut the connection. Tests seed data through Code,
 * one request to the backend, or through Sql, which writes the same database file directly.
 * Parallelization is off for the whole assembly because all tests share this process, folder and
 * environment.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Phone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace myvehicles.Tests
{
    /// <summary>The backend replacement, started on a free loopback port with its own database file.</summary>
    public sealed class ServerFixture : IDisposable
    {
        /// <summary>
        /// Static, so it is chosen once per test process; the GUID keeps runs on the same machine
        /// from sharing files.
        /// </summary>
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "myvehicles-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string Api;
        Process server;

        public ServerFixture()
        {
            Directory.CreateDirectory(Folder);
            // These are set on the test process itself, so any code in it that reads them, and any
            // child process started later, sees these paths and the fixed GPS position.
            Environment.SetEnvironmentVariable("MYVEHICLES_SETTINGS", Path.Combine(Folder, "settings.json"));
            Environment.SetEnvironmentVariable("MYVEHICLES_PROPERTIES", Path.Combine(Folder, "properties.json"));
            Environment.SetEnvironmentVariable("MYVEHICLES_GPS", "21.0285,105.8542");
            // Binding to port 0 lets the operating system choose a free port; the listener is
            // stopped at once so the server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Api = "http://127.0.0.1:" + port;
            StartServer();
        }

        public void StartServer()
        {
            // Server.dll is found by replacing the test project's path segment in the output
            // directory with the server's, in both slash forms; if neither segment occurs, the
            // directory is used unchanged.
            var dll = Path.Combine(AppContext.BaseDirectory.Replace("tests/myvehicles.Tests", "stubs/Server").Replace("tests\\myvehicles.Tests", "stubs\\Server"), "Server.dll");
            var start = new ProcessStartInfo("dotnet", "\"" + dll + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            start.Environment["MYVEHICLES_URLS"] = Api;
            start.Environment["MYVEHICLES_DB"] = Db;
            server = Process.Start(start);
            // Empty handlers plus BeginOutputReadLine and BeginErrorReadLine keep draining the
            // redirected streams, so the child never blocks on a full pipe.
            server.OutputDataReceived += (s, e) => { };
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            // Polls up to 200 times with 100 ms pauses, about 20 seconds plus request time. The
            // first success returns, and any exception, including a failed status from
            // EnsureSuccessStatusCode, counts as not ready yet.
            using (var http = new HttpClient())
                for (int i = 0; i < 200; i++)
                {
                    try { http.GetAsync(Api + "/api/thinItems/41%E2%9D%960").Result.EnsureSuccessStatusCode(); return; }
                    catch (Exception) { Thread.Sleep(100); }
                }
            throw new InvalidOperationException("the server did not start: " + dll);
        }

        public void StopServer()
        {
            // Returns early when the server was never started or has already exited, so a repeated
            // stop does nothing.
            if (server == null || server.HasExited) return;
            // Kill(true) also ends child processes, and waiting for exit frees the port before a
            // later StartServer.
            server.Kill(true);
            server.WaitForExit();
        }

        static string Db => Path.Combine(Folder, "myvehicles.db");

        /// <summary>Test setup that no code can do: one SQL statement on the backend's database, its values as $0, $1 ….</summary>
        public void Sql(string sql, params object[] values)
        {
            using (var db = new SqliteConnection("Data Source=" + Db))
            {
                db.Open();
                var cmd = new SqliteCommand(sql, db);
                // Parameters are named $0, $1 … by their position in values, to match the
                // placeholders written in the SQL.
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("$" + i, values[i]);
                cmd.ExecuteNonQuery();
            }
        }

        public PhoneHost StartPhone() => PhoneHost.Start(Api);

        /// <summary>Test setup straight through the backend: a code and its arguments, joined by ❖; answers "name".</summary>
        public string Code(params object[] parts)
        {
            // The parts are joined with ❖ and escaped as a single path segment. The "name" field
            // of the JSON answer is returned, or null when that field is absent.
            using (var http = new HttpClient())
                return (string)JObject.Parse(http.GetStringAsync(Api + "/api/thinItems/" + Uri.EscapeDataString(string.Join("❖", parts))).Result)["name"];
        }

        public void Dispose()
        {
            StopServer();
            // Only IOException is swallowed, so a folder that cannot be removed does not fail the
            // run; any other exception still propagates.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// xUnit creates one ServerFixture for every class marked [Collection("app")] and disposes it
    /// after the last of them.
    /// </summary>
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<ServerFixture> { }
}
