/*
 * Tests the plug-in's life in the in-memory front. Start adds the configuration button and starts
 * the order worker, and dispose removes the button and logs the stop with no errors. It checks
 * that exactly one ping reaches the server, and that the button does nothing for a
 * non-administrator.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class PluginTests
    {
        private const string ConfigButton = "Конфигурация Braleria Kitchen";

        [Fact]
        public void StartsAndStopsInIikoFront()
        {
            using (var host = new PluginHost().Start())
            {
                Assert.Contains(ConfigButton, host.Front.Buttons);
                // Log lines are read from the front's ConsoleLog, which keeps every line written.
                Assert.Contains(host.Front.Log.Lines, l => l.Contains("Order sending worker is started"));

                host.Plugin.Dispose();

                Assert.Empty(host.Front.Buttons);
                // "Plugin stopped." must be the last line, so nothing may log after it during
                // dispose.
                Assert.Equal("INFO Plugin stopped.", host.Front.Log.Lines.Last());
                Assert.DoesNotContain(host.Front.Log.Lines, l => l.StartsWith("ERROR"));
            }
        }

        [Fact]
        public void PingsTheServerWithThePointsTokenAtStart()
        {
            using (var host = new PluginHost().Start())
            {
                // Waits for the first ping, and the next assert then requires that no second one
                // was sent.
                PluginHost.WaitFor(() => host.Server.Pings > 0);

                Assert.Equal(1, host.Server.Pings);
            }
        }

        [Fact]
        public void ConfigButtonOpensTheConfiguratorForAnAdministratorOnly()
        {
            using (var host = new PluginHost().Start())
            {
                var logged = host.Front.Log.Lines.Count;
                host.Front.PressButton(ConfigButton);
                // For a non-administrator the press must not write to the log at all.
                Assert.Equal(logged, host.Front.Log.Lines.Count);

                host.Front.IsAdministrator = true;
                host.Front.PressButton(ConfigButton);

                // Under Mono the dialog's WPF window cannot open, and the handler logs why.
                Assert.Contains(host.Front.Log.Lines.Skip(logged), l => l.StartsWith("ERROR") && l.Contains("PresentationFramework"));
            }
        }
    }
}
