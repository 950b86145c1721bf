/*
 * Maps the API's "status" strings "error" and "ok" to enum values through StringEnumConverter and
 * EnumMember.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Clients.SailPlay.Enums;

/// <summary>Статус ответа SailPlay.</summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum ResponceStatus
{
    [EnumMember(Value = "error")] Error = 0,
    [EnumMember(Value = "ok")] Done = 1
}
