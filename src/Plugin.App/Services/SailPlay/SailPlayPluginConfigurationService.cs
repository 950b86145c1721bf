using System.IO;
using LazyCache;
using Plugin.App.Models.Configs;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.Services.SailPlay;

public sealed class SailPlayPluginConfigurationService : BaseConfigurationService<SailPlayPluginConfig>
{
    private readonly ILogger _logger;

    public SailPlayPluginConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger)
        : base(integrationService, appCache, logger)
    {
        _logger = logger;
    }

    protected override string BaseConfigFileName => "base.sailplay_plugin_config.xml";

    protected override string ConfigFileName => "sailplay_plugin_config.xml";

    /// <summary>
    /// Lookup order is the local config, then the base config, then the defaults. A file that
    /// parses to null falls through to the next source. Base and default configs are saved, so
    /// later loads find a local file.
    /// </summary>
    public override SailPlayPluginConfig Load()
    {
        var config = GetDefaultConfig();

        try
        {
            var path = GetConfigFilePath();
            if (File.Exists(path))
            {
                var xml = File.ReadAllText(path);

                config = GetConfigAsObject(xml);
                if (config is null)
                {
                    _logger.Information(
                        "The loaded local config was empty, the base one will be applied\n ConfigData: " + xml);
                }
                else
                {
                    return config;
                }
            }

            path = GetBaseConfigFilePath();
            if (File.Exists(path))
            {
                var xml = File.ReadAllText(path);

                config = GetConfigAsObject(xml);
                if (config is null)
                {
                    _logger.Information(
                        "The loaded basic config was empty, the default one will be applied\n ConfigData: " + xml);
                }
                else
                {
                    Save(config);
                    return config;
                }
            }

            // Forces https on the server address before the config is written.
            config.FirstSailPlayAccount.Server = config.FirstSailPlayAccount.Server.Replace("http://", "https://");

            _logger.Information(
                "Could not find the config in the plugin folder, the default one will be applied\n {DefaultConfig}",
                GetDefaultConfig().ToJson());
            Save(config);

            return config;
        }
        catch (System.Exception exception)
        {
            _logger.Error(exception, "An error occurred while loading the config: {ErMsg}", exception.Message);
            return GetDefaultConfig();
        }
        finally
        {
            // Logged on every path, including failures.
            _logger?.Information("Local configuration loaded {Name}", ConfigFileName);
        }
    }

    /// <summary>
    /// The first account points at the https server with empty credentials. The second account is a
    /// bare instance.
    /// </summary>
    protected override SailPlayPluginConfig GetDefaultConfig()
    {
        return new SailPlayPluginConfig
        {
            FirstSailPlayAccount = new Clients.SailPlay.Models.SailPlayConfig
            {
                Server = "https://sailplay.ru",
                PinCode = "",
                StoreDepartmentId = "",
                StoreDepartmentKey = ""
            },
            SecondSailPlayAccount = new Clients.SailPlay.Models.SailPlayConfig(),
            IsBonusesUse = true,
            PrintAdditionalInformation = true,
            AutoShowLoyalty = true,
            DarkMode = true,
            RangeCountCharCardNumber = "10"
        };
    }
}
