/*
 * Supplies WPF resources whose theme follows the DarkMode flag of the plugin configuration.
 */
using System.Windows;
using Plugin.App.Models.Configs;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Services;

namespace Plugin.App.Services;

public class SimpleResourceService : ResourceService
{
    private readonly BaseConfigurationService<SailPlayPluginConfig> _config;

    public SimpleResourceService(BaseConfigurationService<SailPlayPluginConfig> config)
    {
        // IsDarkTheme dereferences _config, so it is assigned before Load runs.
        _config = config;
        Load();
    }

    protected override bool IsDarkTheme => _config.Get().DarkMode;
}
