/*
 * Sets up the plugin as a dependency-injection container when the host creates it, and tears it
 * down again when the host disposes it. The constructor chains Autofac registrations, scanning the
 * executing assembly for workers, handlers, payment processors, a cheque task processor, screens
 * and services. It then builds the container and hands it, with the FrontPlugin instance, to
 * RunPlugin. Registrations that take _subscription add disposables to it. Dispose releases that
 * state in reverse: it stops the plugin, then disposes the container, then the subscription.
 */
using System;
using System.Reactive.Disposables;
using System.Reflection;
using System.Runtime.InteropServices;
using Plugin.App.Services;
using Plugin.Sdk.Extensions.Builder;
using Plugin.Sdk.Extensions.Container;
using Plugin.Sdk.Wpf.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;

namespace Plugin
{
    [PluginLicenseModuleId(61040018)]
    public sealed class EntryPoint : IFrontPlugin
    {
        private readonly Autofac.IContainer _container;
        private readonly Sdk.Interfaces.IFrontPlugin _frontPlugin;
        private readonly CompositeDisposable _subscription;

        public EntryPoint()
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                _subscription = new CompositeDisposable();
                // The FrontPlugin instance is passed to AddPluginConfigurations, used for log tags
                // by AddLogger, and used again by RunPlugin and Dispose.
                _frontPlugin = new FrontPlugin();

                // Steps after Build act on the built container, so they must stay after it.
                _container = new Autofac.ContainerBuilder()
                    .AddIiko()
                    .AddLogger(() => new LoggerConfiguration(), _frontPlugin.GetTags)
                    .AddAndRegisterWorkers(assembly, _subscription)
                    .AddAndRegisterHandlers(assembly, _subscription)
                    .AddPluginConfigurations(_frontPlugin)
                    .AddGeneralConstantsService<GeneralConstantsService>()
                    .AddAndRegisterPaymentProcessors(assembly, _subscription)
                    .AddAndRegisterChequeTaskProcessor(assembly, _subscription)
                    .RegisterScreens(assembly)
                    .RegisterServices(assembly)
                    .Build()
                    .SetContainerToLocator(Sdk.Wpf.PluginContext.SetContainer)
                    .SetReactiveLifetimeScope()
                    .CreateAllWithPrecreationAttribute()
                    .RunPlugin(_frontPlugin, _subscription);
            }
            catch (Exception ex)
            {
                // Any failure during setup is logged rather than rethrown, so the exception does
                // not reach the host.
                PluginContext.Log.Error(ex.Message, ex);
            }
        }

        public void Dispose()
        {
            try
            {
                // Stop runs while the container is still alive; FrontPlugin.Stop has an empty
                // body.
                _frontPlugin.Stop(_container);
            }
            catch (InvalidComObjectException ex)
            {
                PluginContext.Log.Warn(ex.Message);
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }

            // Each teardown step has its own try, so a failure in one still lets the later steps
            // run.
            try
            {
                _container.Dispose();
            }
            catch (InvalidComObjectException ex)
            {
                PluginContext.Log.Warn(ex.Message);
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }

            try
            {
                _subscription.Dispose();
            }
            catch (InvalidComObjectException ex)
            {
                PluginContext.Log.Warn(ex.Message);
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }

            // Closing Serilog comes after every disposal, so events written during teardown are
            // flushed.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
