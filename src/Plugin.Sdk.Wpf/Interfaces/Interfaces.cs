/*
 * Declares disposable marker interfaces for event handlers and background workers, plus a
 * read-only set of plugin constants: license module id, user PIN, release and logging settings.
 */
using System;

namespace Plugin.Sdk.Interfaces
{
    /// <summary>Обработчик событий iiko Front.</summary>
    public interface IEventsHandler : IDisposable
    {
    }

    /// <summary>Фоновый обработчик.</summary>
    public interface IWorker : IDisposable
    {
    }

    /// <summary>Константы плагина.</summary>
    public interface IGeneralConstantsService
    {
        int PluginLicenseModuleId { get; }
        string IikoUserPin { get; }
        string ReleaseVersion { get; }
        string SentryDsn { get; }
        string ElkUrl { get; }
        string ProjectName { get; }
        string ReleaseType { get; }
    }
}
