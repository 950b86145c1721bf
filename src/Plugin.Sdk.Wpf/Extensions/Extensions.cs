using System;
using Newtonsoft.Json;

namespace Plugin.Sdk.Extensions;

/// <summary>Расширения общего назначения.</summary>
public static class Extensions
{
    /// <summary>Сериализует объект в JSON.</summary>
    public static string ToJson(this object value) => JsonConvert.SerializeObject(value);

    /// <summary>Разбирает целое число.</summary>
    public static int ToInt(this string value, IFormatProvider provider) => int.Parse(value, provider);
}
