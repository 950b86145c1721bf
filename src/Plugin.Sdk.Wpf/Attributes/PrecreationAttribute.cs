using System;

namespace Plugin.Sdk.Attributes;

/// <summary>Класс создаётся при старте плагина.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class PrecreationAttribute : Attribute
{
}
