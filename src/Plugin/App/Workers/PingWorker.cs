/*
 * Sends a ping every five minutes through an IPingClient resolved from the plugin container on
 * each tick. The ping runs on a thread-pool task so the timer callback returns at once.
 */
using System;
using System.Threading.Tasks;
using Awesome.Worker.Base;
using Clients.EvoKitchen.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Wpf;
using Serilog;
using Autofac;

namespace Plugin.App.Workers
{
    [Precreation]
    public class PingWorker : BaseWorker
    {
        public PingWorker(ILogger logger, IPingClient pingClient) : base("PingWorker", TimeSpan.FromMinutes(5), true, logger)
        {
            Start();
        }

        public override void Elapsed()
        {
            Task.Run(() =>
            {
                PluginContext.Container.Resolve<IPingClient>().SendPing();
            });
        }
    }
}
