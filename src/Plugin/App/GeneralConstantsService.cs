/*
 * Supplies fixed values to the plugin SDK through IGeneralConstantsService, and every property
 * returns a literal or a constant.
 */
using System;
using Plugin.Sdk.Interfaces;

namespace Plugin.App.Services
{
    public sealed class GeneralConstantsService : IGeneralConstantsService
    {
        /// <summary>
        /// Номер лицензии Braleria Kitchen
        /// </summary>
        public const  int    PluginLicense = 61040018;

        public const string Version         = "0.5.32";

        public string? IikoUserPin => "000000";
        public string? ReleaseVersion => Version;
        public string? SentryDsn => "https://SENTRY_PUBLIC_KEY@sentry.example/SENTRY_PROJECT_ID";
        public string? ElkUrl => "https://crm4rest.elk.example";
        public string? ProjectName => "iiko-braleria-kitchen";

        public string? ReleaseType => "market";

        /// <summary>
        /// Exposes PluginLicense through the interface, so the constant and the property always
        /// give the same number.
        /// </summary>
        public int PluginLicenseModuleId => PluginLicense;
    }
}
