using System;
using System.Reflection;
using WebApi;

namespace Tests.Support
{
    /// <summary>
    /// The web API replacement for the test run: started on first use on a free loopback port, and
    /// kept on that port when a test stops it and starts it again. Fresh and Start point
    /// API_BASE_URL at it, so every DatabaseConnection woken after them talks to it.
    /// </summary>
    public static class WebApiFixture
    {
        private static RunningServer server;
        private static int port;

        public static StoreData Data => server.Store.Data;

        /// <summary>The running server with its data back to the built-in seed.</summary>
        public static RunningServer Fresh()
        {
            if (server == null)
            {
                Start();
            }
            Environment.SetEnvironmentVariable("API_BASE_URL", server.ApiUrl);
            StoreData seed = Store.BuiltInSeed();
            lock (server.Store.Sync)
            {
                foreach (FieldInfo table in typeof(StoreData).GetFields())
                {
                    table.SetValue(server.Store.Data, table.GetValue(seed));
                }
            }
            return server;
        }

        /// <summary>Adds rows as a seed file would (ids given or next free, plain passwords hashed).</summary>
        public static void Seed(StoreData rows)
        {
            lock (server.Store.Sync)
            {
                server.Store.Add(rows);
            }
        }

        /// <summary>Stops the server: requests then fail to connect, as with no network.</summary>
        public static void Stop()
        {
            server?.Dispose();
            server = null;
        }

        /// <summary>Starts a new server on the same port (fresh seed data).</summary>
        public static RunningServer Start()
        {
            server = WebApiServer.Start("http://127.0.0.1:" + port);
            port = new Uri(server.Url).Port;
            Environment.SetEnvironmentVariable("API_BASE_URL", server.ApiUrl);
            return server;
        }
    }
}
