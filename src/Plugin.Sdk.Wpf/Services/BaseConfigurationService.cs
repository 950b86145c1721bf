/*
 * Keeps one XML-serialized configuration of type T per derived service. Get returns it from the
 * shared cache and calls Load only when the cache has no entry; Save writes the file and replaces
 * the cached copy. Load reads the file from the configs directory and falls back to the derived
 * class's defaults. The defaults are written to disk when the file is missing or empty, but not
 * when it failed to parse. The cache key includes T's full name, so services for different
 * configuration types do not collide.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using LazyCache;
using Microsoft.Extensions.Caching.Memory;
using Resto.Front.Api;
using Serilog;

namespace Plugin.Sdk.Services;

/// <summary>Конфигурация в XML-файле папки конфигов iiko Front, с кэшем.</summary>
public abstract class BaseConfigurationService<T> where T : class
{
    private static readonly string CacheKey = "config:" + typeof(T).FullName;
    private static readonly XmlSerializer Serializer = new(typeof(T));
    /// <summary>
    /// NeverRemove keeps memory pressure from evicting the configuration, which would force another
    /// Load.
    /// </summary>
    private static readonly MemoryCacheEntryOptions CacheOptions = new() { Priority = CacheItemPriority.NeverRemove };

    private readonly IPluginIntegrationService _integrationService;
    private readonly IAppCache _appCache;
    private readonly ILogger _logger;

    protected BaseConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger)
    {
        _integrationService = integrationService;
        _appCache = appCache;
        _logger = logger;
    }

    protected abstract string BaseConfigFileName { get; }

    protected abstract string ConfigFileName { get; }

    protected abstract T GetDefaultConfig();

    /// <summary>Локальный файл, иначе сохранённая конфигурация по умолчанию.</summary>
    public virtual T Load()
    {
        var path = GetConfigFilePath();
        try
        {
            // An empty or whitespace-only file yields null and falls through to writing defaults,
            // the same as a missing file.
            var config = File.Exists(path) ? GetConfigAsObject(File.ReadAllText(path)) : null;
            if (config != null)
                return config;
        }
        catch (Exception exception)
        {
            // Испорченный файл не перезаписываем.
            _logger?.Error(exception, "Не удалось прочитать {Path}", path);
            // These unsaved defaults are what Get caches until the next Save.
            return GetDefaultConfig();
        }

        var defaultConfig = GetDefaultConfig();
        // Save also puts the defaults into the cache.
        Save(defaultConfig);
        return defaultConfig;
    }

    /// <summary>Конфигурация из кэша (Load — один раз).</summary>
    public T Get() => _appCache.GetOrAdd(CacheKey, () => Load(), CacheOptions);

    /// <summary>Сохраняет в локальный файл (UTF-8) и в кэш.</summary>
    public void Save(T config)
    {
        var path = GetConfigFilePath();
        // UTF-8 without a BOM; false makes the writer replace the whole file.
        using (var writer = new StreamWriter(path, false, new UTF8Encoding(false)))
            Serializer.Serialize(writer, config);

        // Add replaces any cached value, so later Get calls see this configuration without reading
        // the file again.
        _appCache.Add(CacheKey, config, CacheOptions);
        _logger?.Information("Конфигурация сохранена {Path}", path);
    }

    protected string GetConfigFilePath() => Path.Combine(GetConfigsDirectory(), ConfigFileName);

    protected string GetBaseConfigFilePath() => Path.Combine(GetConfigsDirectory(), BaseConfigFileName);

    /// <summary>XML в объект; null для пустого текста.</summary>
    protected T GetConfigAsObject(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return null;

        using var reader = new StringReader(text);
        return (T)Serializer.Deserialize(reader);
    }

    /// <summary>
    /// CreateDirectory makes sure the folder exists and returns it whether or not it was already
    /// there.
    /// </summary>
    private string GetConfigsDirectory() => Directory.CreateDirectory(_integrationService.GetConfigsDirectoryPath()).FullName;
}
