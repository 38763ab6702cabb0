// Stand-in for the Plugin.Sdk library: its interfaces, attributes, plug-in context and configuration service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Xml.Serialization;
using Autofac;
using LazyCache;
using Resto.Front.Api;
using Serilog;

namespace Plugin.Sdk.Interfaces
{
    /// <summary>The plug-in's own part of the start: its registrations, its run and its stop.</summary>
    public interface IFrontPlugin
    {
        Dictionary<string, string> GetTags(IComponentContext context);
        void Configuration(ContainerBuilder builder);
        void Run(IContainer container, CompositeDisposable subscription);
        void Stop(IContainer container);
    }

    /// <summary>The plug-in's constants (licence module, version, project name).</summary>
    public interface IGeneralConstantsService
    {
    }

    /// <summary>A handler of iikoFront's events, created at start and disposed at stop.</summary>
    public interface IEventsHandler : IDisposable
    {
    }
}

namespace Plugin.Sdk.Attributes
{
    /// <summary>The class is created as soon as the container is built.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PrecreationAttribute : Attribute
    {
    }
}

namespace Plugin.Sdk.Wpf
{
    /// <summary>The plug-in's container.</summary>
    public static class PluginContext
    {
        public static IContainer Container { get; private set; }

        public static void SetContainer(IContainer container) => Container = container;
    }

    public static class RunExtensions
    {
        /// <summary>Starts the observable without waiting for it.</summary>
        public static AsyncSubject<T> RunAsync<T>(this IObservable<T> source) => source.RunAsync(CancellationToken.None);
    }
}

namespace Plugin.Sdk.Services
{
    /// <summary>A configuration kept as XML in the host's configs folder, cached once read.</summary>
    public abstract class BaseConfigurationService<T> where T : class
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(T));
        private readonly IPluginIntegrationService _integrationService;
        private readonly IAppCache _appCache;
        private readonly ILogger _logger;

        protected BaseConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger)
        {
            _integrationService = integrationService;
            _appCache = appCache;
            _logger = logger;
        }

        /// <summary>The file shipped with the plug-in, read while there is no working file.</summary>
        protected abstract string BaseConfigFileName { get; }

        /// <summary>The working file, written by Save.</summary>
        protected abstract string ConfigFileName { get; }

        protected abstract T GetDefaultConfig();

        public T Get() => _appCache.GetOrAdd(ConfigFileName, Load);

        public virtual T Load()
        {
            var path = PathOf(ConfigFileName);
            if (!File.Exists(path))
                path = PathOf(BaseConfigFileName);
            if (!File.Exists(path))
            {
                _logger.Information("No configuration file {FileName}, the default is used", ConfigFileName);
                return GetDefaultConfig();
            }

            using (var stream = File.OpenRead(path))
                return (T)Serializer.Deserialize(stream);
        }

        public void Save(T config)
        {
            Directory.CreateDirectory(_integrationService.GetConfigsDirectoryPath());
            using (var stream = File.Create(PathOf(ConfigFileName)))
                Serializer.Serialize(stream, config);
            _appCache.Add(ConfigFileName, config);
            _logger.Information("Configuration saved to {FileName}", ConfigFileName);
        }

        private string PathOf(string fileName) => Path.Combine(_integrationService.GetConfigsDirectoryPath(), fileName);
    }
}
