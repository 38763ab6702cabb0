/*
 * Tests that EvoKitchenConfigurationService keeps its config in the host's configs directory. One
 * test saves through one service and loads through another. The other loads with no file there and
 * gets the default server and no token.
 */
using System;
using System.IO;
using Clients.EvoKitchen.Models;
using LazyCache;
using Plugin.App.Services.Configs;
using Resto.Front.Api;
using Serilog.Core;
using Xunit;

namespace Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Each call builds a new InMemoryFront with a random terminal group id, so two services
        /// share only the folder passed in.
        /// </summary>
        private static EvoKitchenConfigurationService ServiceIn(string folder)
            => new EvoKitchenConfigurationService(new InMemoryFront(Guid.NewGuid(), folder), new CachingService(), Logger.None);

        [Fact]
        public void LoadsWhatWasSaved()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            ServiceIn(folder).Save(new EvoKitchenConfig { Server = "http://127.0.0.1:5080/", Token = "point" });

            var loaded = ServiceIn(folder).Load();

            Assert.Equal(("http://127.0.0.1:5080/", "point"), (loaded.Server, loaded.Token));
        }

        [Fact]
        public void LoadsTheDefaultServerWithoutAFile()
        {
            // The random folder is never created, so the load finds no saved file.
            var loaded = ServiceIn(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).Load();

            Assert.Equal(("https://kpt.example/", null), (loaded.Server, loaded.Token));
        }
    }
}
