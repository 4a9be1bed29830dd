using System.Net;
using System.Net.Sockets;
using GalaSoft.MvvmLight.Ioc;
using Homeboy.Insteon.Services;
using Homeboy.Shared;
using InsteonCloud;
using Xunit;

// SimpleIoc, the app's statics and the API address are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Homeboy.Tests
{
    /// <summary>
    /// Runs the cloud stand-in in this process on one free loopback port, which INSTEON_API_URL
    /// names before Configs is first read.
    /// </summary>
    public static class TestCloud
    {
        static CloudServer server;
        static int port;

        public static string ApiUrl => $"http://127.0.0.1:{port}/api/v2/";

        /// <summary>Starts the stand-in anew, with the data file's state.</summary>
        public static string Fresh()
        {
            Stop();
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Environment.SetEnvironmentVariable("INSTEON_API_URL", ApiUrl);
            }
            server = new CloudServer(Path.Combine(AppContext.BaseDirectory, "account.json"));
            server.Start(port);
            return ApiUrl;
        }

        public static void Stop()
        {
            server?.Dispose();
            server = null;
        }

        /// <summary>Signs in by password and registers the services as App.InitializeServices does.</summary>
        public static async Task<HttpClientBuilder> SignInAsync(string email = "ann@example.com", string password = "homeboy1")
        {
            var auth = await new AuthService(Configs.Insteon.ClientId, ApiUrl).AuthWithPasswordAsync(email, password);
            var builder = new HttpClientBuilder(Configs.Insteon.ClientId, ApiUrl, auth);
            SimpleIoc.Default.Unregister<IDeviceService>();
            SimpleIoc.Default.Register<IDeviceService>(() => new DeviceService(builder));
            SimpleIoc.Default.Unregister<ISceneService>();
            SimpleIoc.Default.Register<ISceneService>(() => new SceneService(builder));
            return builder;
        }
    }
}
