using Clients.EvoKitchen.Clients;
using Clients.EvoKitchen.Models;
using Plugin.App.Enums;
using Plugin.App.Services;
using Serilog.Core;
using Xunit;

namespace Tests
{
    public class ControlServiceTests
    {
        /// <summary>
        /// The client is built straight from the given config, so each test controls the server
        /// address and token without going through the saved config.
        /// </summary>
        private static ControlService ControlServiceFor(EvoKitchenConfig config) => new ControlService(new ControlClient(config), Logger.None);

        [Fact]
        public void ReadsStopAndBoostFromTheServer()
        {
            using (var host = new PluginHost())
            {
                var controlService = ControlServiceFor(host.Config);
                Assert.Equal((PointStatus.Normal, 0, 0f), controlService.GetStatus());

                controlService.SetPause(120);
                Assert.Equal((PointStatus.Stopped, 120, 0f), controlService.GetStatus());

                // Resume runs first to clear the 120 stop, so the next status shows only the
                // boost.
                controlService.SetResume();
                controlService.SetBoost(60, 1.5f);
                Assert.Equal((PointStatus.Boosted, 60, 1.5f), controlService.GetStatus());

                controlService.SetUnBoost();
                Assert.Equal((PointStatus.Normal, 0, 0f), controlService.GetStatus());
            }
        }

        [Fact]
        public void IsUnconfiguredWhenTheServerDoesNotKnowTheToken()
        {
            using (var host = new PluginHost())
            {
                // Same running server, but a token different from the front id the server was
                // created with.
                var controlService = ControlServiceFor(new EvoKitchenConfig { Server = host.Config.Server, Token = "unknown" });

                Assert.Equal((PointStatus.Unconfigured, 0, 0f), controlService.GetStatus());
            }
        }
    }
}
