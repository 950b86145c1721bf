using Autofac;

namespace Plugin.Sdk.Wpf;

/// <summary>Общий контекст плагина.</summary>
public static class PluginContext
{
    /// <summary>Контейнер Autofac, задаётся при старте плагина.</summary>
    public static IContainer Container { get; set; }
}
