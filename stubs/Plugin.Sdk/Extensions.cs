// Stand-in for the Plugin.Sdk library: the container set-up that a plug-in's EntryPoint chains.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Awesome.Worker.Base;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.Sdk.Extensions.Builder
{
    public static class ContainerBuilderExtensions
    {
        /// <summary>Registers the host's services.</summary>
        public static ContainerBuilder AddIiko(this ContainerBuilder builder)
        {
            builder.RegisterInstance(PluginContext.Operations).As<IOperationService>();
            builder.RegisterInstance(PluginContext.Notifications).As<INotificationService>();
            builder.RegisterInstance(PluginContext.Integration).As<IPluginIntegrationService>();
            return builder;
        }

        /// <summary>Registers a Serilog logger, tagged with the plug-in's tags, that writes to the host's log; it is also Log.Logger.</summary>
        public static ContainerBuilder AddLogger(this ContainerBuilder builder, Func<LoggerConfiguration> configuration, Func<IComponentContext, Dictionary<string, string>> getTags)
        {
            builder.Register(context =>
            {
                var loggerConfiguration = configuration().WriteTo.Sink(new FrontLogSink());
                foreach (var tag in getTags(context))
                    loggerConfiguration.Enrich.WithProperty(tag.Key, tag.Value);
                return Log.Logger = loggerConfiguration.CreateLogger();
            }).As<ILogger>().SingleInstance();
            return builder;
        }

        public static ContainerBuilder AddAndRegisterWorkers(this ContainerBuilder builder, Assembly assembly, CompositeDisposable subscription)
            => builder.RegisterOwnedBy(subscription, assembly.LoadableTypes().Where(t => typeof(BaseWorker).IsAssignableFrom(t)));

        public static ContainerBuilder AddAndRegisterHandlers(this ContainerBuilder builder, Assembly assembly, CompositeDisposable subscription)
            => builder.RegisterOwnedBy(subscription, assembly.LoadableTypes().Where(t => typeof(IEventsHandler).IsAssignableFrom(t)));

        public static ContainerBuilder AddPluginConfigurations(this ContainerBuilder builder, Interfaces.IFrontPlugin frontPlugin)
        {
            frontPlugin.Configuration(builder);
            return builder;
        }

        public static ContainerBuilder AddGeneralConstantsService<T>(this ContainerBuilder builder) where T : IGeneralConstantsService
        {
            builder.RegisterType<T>().As<IGeneralConstantsService>().SingleInstance();
            return builder;
        }

        /// <summary>Registers the plug-in's payment processors with the host: this stand-in has no payment API, and the plug-in has none.</summary>
        public static ContainerBuilder AddAndRegisterPaymentProcessors(this ContainerBuilder builder, Assembly assembly, CompositeDisposable subscription) => builder;

        /// <summary>Registers the plug-in's cheque task processor with the host: this stand-in has no cheque API, and the plug-in has none.</summary>
        public static ContainerBuilder AddAndRegisterChequeTaskProcessor(this ContainerBuilder builder, Assembly assembly, CompositeDisposable subscription) => builder;

        /// <summary>Registers each ...Service class as itself, its interfaces and its base class.</summary>
        public static ContainerBuilder RegisterServices(this ContainerBuilder builder, Assembly assembly)
        {
            foreach (var type in assembly.LoadableTypes().Where(t => t.IsClass && !t.IsAbstract && t.Name.EndsWith("Service")))
            {
                var registration = builder.RegisterType(type).AsSelf().AsImplementedInterfaces();
                if (type.BaseType != typeof(object))
                    registration.As(type.BaseType);
            }

            return builder;
        }

        /// <summary>Single instances, disposed with the subscription.</summary>
        private static ContainerBuilder RegisterOwnedBy(this ContainerBuilder builder, CompositeDisposable subscription, IEnumerable<Type> types)
        {
            foreach (var type in types.Where(t => t.IsClass && !t.IsAbstract))
                builder.RegisterType(type).AsSelf().AsImplementedInterfaces().SingleInstance().ExternallyOwned()
                       .OnActivated(e => subscription.Add((IDisposable)e.Instance));
            return builder;
        }

        /// <summary>The assembly's types; under Mono those that need WPF don't load and are left out.</summary>
        internal static IEnumerable<Type> LoadableTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }

        /// <summary>Writes the plug-in's log events to the host's log.</summary>
        private sealed class FrontLogSink : ILogEventSink
        {
            public void Emit(LogEvent logEvent)
            {
                var message = logEvent.RenderMessage();
                if (logEvent.Level >= LogEventLevel.Error)
                    PluginContext.Log.Error(message, logEvent.Exception);
                else if (logEvent.Level == LogEventLevel.Warning)
                    PluginContext.Log.Warn(message);
                else
                    PluginContext.Log.Info(message);
            }
        }
    }
}

namespace Plugin.Sdk.Extensions.Container
{
    public static class ContainerExtensions
    {
        public static IContainer SetContainerToLocator(this IContainer container, Action<IContainer> setContainer)
        {
            setContainer(container);
            return container;
        }

        /// <summary>Creates every registered class marked [Precreation].</summary>
        public static IContainer CreateAllWithPrecreationAttribute(this IContainer container)
        {
            var types = container.ComponentRegistry.Registrations.Select(r => r.Activator.LimitType)
                                 .Where(t => t.GetCustomAttribute<PrecreationAttribute>() != null).Distinct().ToList();
            foreach (var type in types)
                container.Resolve(type);
            return container;
        }

        public static IContainer RunPlugin(this IContainer container, Interfaces.IFrontPlugin frontPlugin, CompositeDisposable subscription)
        {
            frontPlugin.Run(container, subscription);
            return container;
        }
    }
}

namespace Plugin.Sdk.Wpf.Extensions
{
    using Plugin.Sdk.Extensions.Builder;
    using Splat;

    public static class WpfExtensions
    {
        /// <summary>Registers the assembly's view models and views, and the dialog service.</summary>
        public static ContainerBuilder RegisterScreens(this ContainerBuilder builder, Assembly assembly)
        {
            foreach (var type in assembly.LoadableTypes().Where(t => t.IsClass && !t.IsAbstract))
            {
                if (typeof(IRoutableViewModel).IsAssignableFrom(type))
                    builder.RegisterType(type).AsSelf();
                else if (typeof(IViewFor).IsAssignableFrom(type))
                    builder.RegisterType(type).As(type.GetInterfaces().Where(IsViewFor).ToArray());
            }

            builder.RegisterType<DialogService>().As<IDialogService>().SingleInstance();
            return builder;
        }

        /// <summary>Makes the views and the resource service reachable through Splat's Locator.</summary>
        public static IContainer SetReactiveLifetimeScope(this IContainer container)
        {
            var services = container.ComponentRegistry.Registrations.SelectMany(r => r.Services).OfType<TypedService>()
                                    .Select(s => s.ServiceType).Where(t => IsViewFor(t) || t == typeof(ResourceService));
            foreach (var service in services.ToList())
                Locator.CurrentMutable.Register(() => container.Resolve(service), service);
            return container;
        }

        /// <summary>Asks the host whether the logged-in user is an administrator.</summary>
        public static bool CheckAdminPermission(this IViewManager viewManager) => Resto.Front.Api.PluginContext.Operations.IsAdministratorLoggedIn();

        private static bool IsViewFor(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IViewFor<>);
    }
}
