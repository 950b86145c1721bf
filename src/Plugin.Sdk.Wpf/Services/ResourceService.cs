/*
 * Fills a ResourceDictionary with background, foreground and accent brushes from one of two fixed
 * palettes, chosen by the derived class's IsDarkTheme. SetTheme loads a palette on first use, and
 * that choice is kept until Load is called again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Plugin.Sdk.Wpf.Services;

/// <summary>Кисти тёмной или светлой темы.</summary>
public abstract class ResourceService
{
    private static readonly Dictionary<string, string> Dark = new()
    {
        ["BackgroundBrush"] = "#FF2D2D30",
        ["ForegroundBrush"] = "#FFF1F1F1",
        ["AccentBrush"] = "#FF4CAF50",
    };

    private static readonly Dictionary<string, string> Light = new()
    {
        ["BackgroundBrush"] = "#FFFFFFFF",
        ["ForegroundBrush"] = "#FF1E1E1E",
        ["AccentBrush"] = "#FF388E3C",
    };

    private Dictionary<string, string> _palette;

    protected abstract bool IsDarkTheme { get; }

    /// <summary>Выбирает палитру по теме.</summary>
    public void Load() => _palette = IsDarkTheme ? Dark : Light;

    /// <summary>Кладёт кисти палитры в ресурсы.</summary>
    public void SetTheme(ResourceDictionary resources)
    {
        if (_palette == null)
            Load();

        foreach (var pair in _palette)
        {
            // Freezing makes each brush immutable and usable from any thread, such as a dialog's
            // separate STA thread.
            var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(pair.Value));
            brush.Freeze();
            // Existing keys in the dictionary are overwritten.
            resources[pair.Key] = brush;
        }
    }
}
