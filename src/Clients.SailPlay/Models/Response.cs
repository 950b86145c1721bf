/*
 * Base JSON reply shape that Send<T> requires: a status and a message, extended by richer response
 * models.
 */
using Clients.SailPlay.Enums;
using Newtonsoft.Json;

namespace Clients.SailPlay.Models;

/// <summary>Ответ SailPlay.</summary>
public class Response
{
    [JsonProperty("status")] public ResponceStatus Status { get; set; }
    [JsonProperty("message")] public string Message { get; set; }
}
