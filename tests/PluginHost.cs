using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Braleria.KitchenServer;
using Clients.EvoKitchen.Models;
using LazyCache;
using Plugin;
using Plugin.App.Services.Configs;
using Resto.Front.Api;
using Serilog.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The in-memory iikoFront with a menu, the server stand-in on a free port, and the plug-in's config pointing at it.</summary>
    public sealed class PluginHost : IDisposable
    {
        public PluginHost(bool updateMenuEnabled = true, bool serverUp = true)
        {
            Front = new InMemoryFront(Guid.NewGuid(), Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            Front.AddProduct("Soups", "Borscht");
            Front.AddProduct("Mains", "Pelmeni");
            Front.AddProduct("Mains", "Golubtsy");
            // Port 0 makes the system choose a free port. The listener is stopped so the server
            // can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The server is given the front id as its token, the same value saved as Token below.
            Server = new KitchenServer(port, Front.Id.ToString(), updateMenuEnabled);
            if (serverUp)
                Server.Start();
            Config = new EvoKitchenConfig { Server = $"http://127.0.0.1:{port}/", Token = Front.Id.ToString() };
            // Saved into the front's configs directory before Start, so the plug-in finds it when
            // it loads.
            new EvoKitchenConfigurationService(Front, new CachingService(), Logger.None).Save(Config);
        }

        public InMemoryFront Front { get; }
        public KitchenServer Server { get; }
        public EvoKitchenConfig Config { get; }
        public EntryPoint Plugin { get; private set; }

        /// <summary>
        /// Returns this so a test can write new PluginHost().Start() inside using.
        /// </summary>
        public PluginHost Start()
        {
            Plugin = new EntryPoint();
            return this;
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Polls at most 200 times with 50 ms sleeps, about 10 s. It returns quietly on
            // timeout, leaving the failure to the caller's asserts.
            for (var i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
        }

        public void Dispose()
        {
            // Plugin is null when Start was never called.
            Plugin?.Dispose();
            Server.Dispose();
        }
    }
}
