/*
 * Exposes fixed plugin settings through IGeneralConstantsService: a licence module id, release
 * version and type, a user PIN, error-reporting and log endpoints, and a project name. Every value
 * is hard-coded, so each caller gets the same value.
 */
using Plugin.Sdk.Interfaces;

namespace Plugin.App.Services
{
    /// <summary>
    /// Сервис констант
    /// </summary>
    public sealed class GeneralConstantsService : IGeneralConstantsService
    {
        #region Constants

        /// <summary>
        /// Идентификатор лицензии плагина
        /// </summary>
        public const int PluginLicense = 21016318;

        /// <summary>
        /// Номер версии плагина
        /// </summary>
        public const string Version = "0.4.1.12";

        #endregion

        /// <summary>
        /// Returns the PluginLicense constant. Callers using the interface read it at run time, not
        /// as a copy compiled into their own code.
        /// </summary>
        public int PluginLicenseModuleId { get => PluginLicense; }

        public string IikoUserPin { get => "<USER_PIN>"; }

        public string ReleaseVersion { get => Version; }

        public string SentryDsn { get => "https://<SENTRY_KEY>@sentry.vendor.example/24"; }

        public string ElkUrl { get => "https://logs.vendor.example"; }

        public string ProjectName { get => "iiko-vendor-sailplay"; }

        public string ReleaseType { get => "dev"; }
    }
}
