using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using SalesAcademy.Backend;
using SalesAcademy.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SalesAcademy.Tests
{
    /// <summary>The backend on a free loopback port and the app started on the host, pointed at it.</summary>
    public class AppFixture : IDisposable
    {
        public HostPlatform Host { get; }
        public string ServerUrl { get; }
        public BackendServer Backend => (BackendServer)backend.Services.GetService(typeof(BackendServer));
        /// <summary>
        /// The backend's first user; tests change it through this node and read back what the app
        /// wrote to it.
        /// </summary>
        public JsonNode User => Backend.Data["users"][0];
        public string DataDir { get; } = Path.Combine(Path.GetTempPath(), "salesacademy-tests-" + Guid.NewGuid().ToString("N"));
        readonly Microsoft.AspNetCore.Builder.WebApplication backend;

        public AppFixture()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped at once so the backend
            // can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ServerUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            backend = BackendServer.Start(ServerUrl, Path.Combine(DataDir, "backend")).GetAwaiter().GetResult();
            // The camera and gallery: one picture and one video.
            Plugin.Media.CrossMedia.MediaFolder = Directory.CreateDirectory(Path.Combine(DataDir, "media")).FullName;
            File.WriteAllBytes(Path.Combine(Plugin.Media.CrossMedia.MediaFolder, "photo.png"), Convert.FromBase64String(PngBase64));
            File.WriteAllBytes(Path.Combine(Plugin.Media.CrossMedia.MediaFolder, "clip.mp4"), new byte[] { 0, 0, 0, 24, 102, 116, 121, 112 });
            Host = HostPlatform.Start(Path.Combine(DataDir, "app"), ServerUrl);
            Host.SettleMilliseconds = 300;
        }

        public const string PngBase64 = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";

        public string Run(params string[] commands)
        {
            string screens = "";
            foreach (var command in commands)
                screens += Host.Run(command);
            return screens;
        }

        /// <summary>Shows the screens (and what happened) until they, or the app's state, meet the condition, for at most the given seconds.</summary>
        public string WaitUntil(Func<string, bool> condition, int seconds = 20)
        {
            var screens = Host.Run("show");
            // With the default 20 seconds this makes at most 40 waits of half a second. The
            // condition sees all the text gathered so far, and a timeout returns without failing,
            // so the caller must still assert.
            for (int i = 0; i < seconds * 2 && !condition(screens); i++)
                screens += Host.Run("wait 0.5");
            return screens;
        }

        public string WaitFor(string text, int seconds = 20) => WaitUntil(screens => screens.Contains(text), seconds);

        public void Dispose() => backend.StopAsync().GetAwaiter().GetResult();
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
