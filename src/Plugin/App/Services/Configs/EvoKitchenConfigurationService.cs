using Clients.EvoKitchen.Models;
using LazyCache;
using Resto.Front.Api;
using Serilog;
using Plugin.Sdk.Services;

namespace Plugin.App.Services.Configs
{
    /// <summary>
    /// Класс сервиса работы файлами конфигурации плагина
    /// </summary>
    /// <seealso cref="T:Plugin.Sdk.Services.BaseConfigurationService`1" />
    public sealed class EvoKitchenConfigurationService : BaseConfigurationService<EvoKitchenConfig>
    {
        /// <summary>
        /// Исходный файл конфигурации плагина 
        /// </summary>
        protected override string BaseConfigFileName => "base.evo_kitchen_config.xml";

        /// <summary>
        /// Рабочий файл конфигурации плагина 
        /// </summary>
        protected override string ConfigFileName => "evo_kitchen_config.xml";

        public EvoKitchenConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger) : base(integrationService, appCache, logger)
        {
        }

        /// <summary>
        /// Загружает конфиг
        /// </summary>
        public sealed override EvoKitchenConfig Load()
        {
            return base.Load();
        }

        public bool IsConfigurated() => Load().Token != null;

        /// <summary>
        /// Получает конфигурацию по умолчанию
        /// </summary>
        protected override EvoKitchenConfig GetDefaultConfig()
        {
            return new EvoKitchenConfig { Server = "https://kpt.example/" };
        }
    }
}
