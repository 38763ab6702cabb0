/*
 * Tests the order sending worker, which is resolved from the plug-in's Autofac container and run
 * by hand through Elapsed. The tests cover sending each order once, warning the cashier while the
 * server is down and resending later, and warning when the server rejects the token.
 */
using System.Linq;
using Autofac;
using Clients.EvoKitchen.Models;
using LazyCache;
using Plugin.App.Services.Configs;
using Plugin.App.Workers;
using Serilog.Core;
using Xunit;

namespace Tests
{
    public class OrderTests
    {
        /// <summary>
        /// The container is static and filled when the plug-in starts, so this is only called after
        /// host.Start().
        /// </summary>
        private static void RunOrderSendWorker() => Plugin.Sdk.Wpf.PluginContext.Container.Resolve<OrderSendWorker>().Elapsed();

        [Fact]
        public void SendsEachNewOrderOnce()
        {
            using (var host = new PluginHost())
            {
                // Added before the plug-in starts. The single sent order asserted below is the
                // later one, so this earlier order is not sent.
                host.Front.AddOrder("Borscht");
                host.Start();
                var order = host.Front.AddOrder("Borscht", "Pelmeni");

                // Two runs with no new orders between them; Assert.Single then shows the second
                // run does not resend.
                RunOrderSendWorker();
                RunOrderSendWorker();

                var sent = Assert.Single(host.Server.Orders);
                Assert.Equal((order.Id, order.Number, order.Revision), (sent.Id, sent.Number, sent.Revision));
                Assert.Equal(new[] { "Borscht", "Pelmeni" }, sent.Items.Select(i => i.Name));
                Assert.Equal(order.Items.Select(i => i.Product.Id), sent.Items.Select(i => i.ProductId));
            }
        }

        [Fact]
        public void WarnsTheCashierAndKeepsTheRevisionWhileTheServerIsUnreachable()
        {
            // The server object exists but is not started, so nothing listens on its port during
            // the first run.
            using (var host = new PluginHost(serverUp: false).Start())
            {
                var order = host.Front.AddOrder("Golubtsy");

                RunOrderSendWorker();

                Assert.Equal("Не удалось отправить данные на Kitchen Performance Table, проверьте подключение к интернету.", Assert.Single(host.Front.Warnings));

                // Once the server is up, the next run sends the order that failed before.
                host.Server.Start();
                RunOrderSendWorker();

                Assert.Equal(order.Id, Assert.Single(host.Server.Orders).Id);
            }
        }

        [Fact]
        public void WarnsTheCashierWhenTheServerRefusesTheOrders()
        {
            using (var host = new PluginHost())
            {
                // Overwrites the config saved by PluginHost before Start, so the plug-in reads the
                // unknown token from the start.
                new EvoKitchenConfigurationService(host.Front, new CachingService(), Logger.None).Save(new EvoKitchenConfig { Server = host.Config.Server, Token = "unknown" });
                host.Start();
                host.Front.AddOrder("Golubtsy");

                RunOrderSendWorker();

                Assert.Single(host.Front.Warnings);
            }
        }
    }
}
