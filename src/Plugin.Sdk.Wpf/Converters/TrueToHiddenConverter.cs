/*
 * ReactiveUI binding converter that claims bool-to-Visibility bindings with affinity 10. It maps
 * true to Hidden and anything else to Visible, and reports success only for bool input.
 */
using System;
using System.Windows;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.Converters;

/// <summary>bool → Visibility: true — Hidden, false — Visible.</summary>
public class TrueToHiddenConverter : IBindingTypeConverter
{
    public int GetAffinityForObjects(Type fromType, Type toType) =>
        fromType == typeof(bool) && toType == typeof(Visibility) ? 10 : 0;

    public bool TryConvert(object from, Type toType, object conversionHint, out object result)
    {
        result = from is true ? Visibility.Hidden : Visibility.Visible;
        return from is bool;
    }
}
