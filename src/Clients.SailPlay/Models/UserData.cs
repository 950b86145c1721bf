/*
 * User reply from users/info that inherits status and message and adds name, phone, card number
 * and point balance read from JSON.
 */
using Newtonsoft.Json;

namespace Clients.SailPlay.Models;

/// <summary>Данные пользователя.</summary>
public class UserData : Response
{
    [JsonProperty("name")] public string Name { get; set; }
    [JsonProperty("phone")] public string Phone { get; set; }
    [JsonProperty("card")] public string Card { get; set; }
    [JsonProperty("points")] public decimal Points { get; set; }
}
