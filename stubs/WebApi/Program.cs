// Small working replacement of the app's web API server, for running and testing the app on this machine (not the real server).
//
// Settings: environment variable, or command-line argument `--name value` (the command line wins).
//   url             --url, WEBAPI_URL                         default http://127.0.0.1:5080; loopback only
//                                                             (localhost is bound as 127.0.0.1); port 0 picks a free port
//   encryption key  --encryptionKey, WEBAPI_ENCRYPTION_KEY    default "YOUR_ENCRYPTION_KEY" (the key Institution.cs passes)
// Data: kept in memory, from the built-in seed (one institution, one app version); see Store.cs.
// Endpoints: POST http://127.0.0.1:PORT/api/<name>.php, url-encoded form; replies 200 text/plain utf-8 (see Endpoints.cs).
//
// In-process start (tests):
//   using (RunningServer server = WebApiServer.Start("http://127.0.0.1:0"))
//   {
//       string apiBase = server.ApiUrl; // e.g. http://127.0.0.1:41234/api/
//   }

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace WebApi
{
    public static class WebApiServer
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";
        public const string DefaultEncryptionKey = "YOUR_ENCRYPTION_KEY";

        public static int Main(string[] args)
        {
            IConfiguration config = new ConfigurationBuilder().AddEnvironmentVariables().AddCommandLine(args).Build();
            string url = Setting(config, "url", "WEBAPI_URL");
            string key = Setting(config, "encryptionKey", "WEBAPI_ENCRYPTION_KEY");

            RunningServer server;
            try
            {
                server = Start(url, key);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Web API replacement failed to start: " + e.Message);
                return 1;
            }

            Console.WriteLine("Web API replacement (not the real server) listening on " + server.Url);
            Console.WriteLine("App base URL: " + server.ApiUrl);
            Console.WriteLine("Press Ctrl+C to stop.");
            server.WaitForShutdown();
            server.Dispose();
            return 0;
        }

        /// <summary>
        /// Builds and starts the server; returns once it listens. Null arguments take the defaults above.
        /// </summary>
        public static RunningServer Start(string url = null, string encryptionKey = null)
        {
            string bind = CheckUrl(string.IsNullOrWhiteSpace(url) ? DefaultUrl : url);
            Store store = new Store();
            Endpoints endpoints = new Endpoints(store, string.IsNullOrEmpty(encryptionKey) ? DefaultEncryptionKey : encryptionKey);

            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
            {
                Args = Array.Empty<string>(),
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.Logging.ClearProviders();
            builder.Logging.AddConsole();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);

            WebApplication app = builder.Build();
            app.Urls.Clear();
            app.Urls.Add(bind);
            app.MapPost("/api/{endpoint}", async (HttpContext context, string endpoint) =>
            {
                Dictionary<string, string> form = await ReadForm(context.Request);
                string reply = endpoints.Handle(endpoint, form);
                if (reply == null)
                {
                    return Results.NotFound("Unknown endpoint: " + endpoint);
                }
                return Results.Text(reply, "text/plain; charset=utf-8");
            });
            app.StartAsync().GetAwaiter().GetResult();

            string bound = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new RunningServer(app, bound, store);
        }

        /// <summary>The url-encoded form UnityWebRequest.Post sends; a request without a form content type is an empty form.</summary>
        private static async System.Threading.Tasks.Task<Dictionary<string, string>> ReadForm(HttpRequest request)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            if (request.HasFormContentType)
            {
                IFormCollection collection = await request.ReadFormAsync();
                foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> pair in collection)
                {
                    form[pair.Key] = pair.Value.ToString();
                }
            }
            return form;
        }

        private static string CheckUrl(string setting)
        {
            if (!Uri.TryCreate(setting.Trim(), UriKind.Absolute, out Uri uri) || uri.Scheme != "http")
            {
                throw new ArgumentException("Not an http URL: " + setting);
            }
            string host = uri.Host == "localhost" ? "127.0.0.1" : uri.Host;
            if (host != "127.0.0.1")
            {
                throw new ArgumentException("The web API replacement binds 127.0.0.1 only, not " + uri.Host);
            }
            return "http://127.0.0.1:" + uri.Port;
        }

        private static string Setting(IConfiguration config, params string[] names)
        {
            return names.Select(n => config[n]).FirstOrDefault(v => !string.IsNullOrWhiteSpace(v));
        }
    }

    /// <summary>
    /// A started server: Url is the bound root (e.g. http://127.0.0.1:5080), ApiUrl the app's base URL.
    /// </summary>
    public sealed class RunningServer : IDisposable
    {
        private WebApplication app;

        public string Url { get; }
        public string ApiUrl => Url + "/api/";
        public Store Store { get; }

        internal RunningServer(WebApplication app, string url, Store store)
        {
            this.app = app;
            Url = url.TrimEnd('/');
            Store = store;
        }

        /// <summary>Blocks until the process is asked to stop (Ctrl+C, SIGTERM), then stops the server.</summary>
        public void WaitForShutdown()
        {
            app?.WaitForShutdownAsync().GetAwaiter().GetResult();
        }

        public void Stop()
        {
            if (app == null)
            {
                return;
            }
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
            app = null;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
