/*
 * Registers the cache, the EvoKitchen clients and their configuration in the container. Run and
 * Stop are empty, and GetTags adds no log tags.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Autofac;
using Clients.EvoKitchen.Clients;
using Clients.EvoKitchen.Interfaces;
using Clients.EvoKitchen.Models;
using LazyCache;
using Plugin.Sdk.Services;

namespace Plugin
{
    public class FrontPlugin : Sdk.Interfaces.IFrontPlugin
    {
        public Dictionary<string, string> GetTags(IComponentContext context)
        {
            return new Dictionary<string, string>();
        }

        public void Configuration(ContainerBuilder builder)
        {
            // A single CachingService is shared by every consumer of IAppCache.
            builder.Register(context => new CachingService()).As<IAppCache>().SingleInstance();

            // The client registrations use Autofac's default lifetime, so each resolution creates
            // a new instance.
            builder.RegisterType<SettingsClient>().As<ISettingsClient>();
            builder.RegisterType<PingClient>().As<IPingClient>();
            builder.RegisterType<ControlClient>().As<IControlClient>();
            builder.RegisterType<OrdersClient>().As<IOrdersClient>();
            builder.RegisterType<NomenclatureClient>().As<INomenclatureClient>();

            // This registers EvoKitchenConfig with no lifetime set, so each resolution calls Get
            // again on the configuration service.
            builder.Register(context => context.Resolve<BaseConfigurationService<EvoKitchenConfig>>().Get());
        }

        public void Run(IContainer container, CompositeDisposable subscription)
        {
        }

        public void Stop(IContainer container)
        {
        }
    }
}
