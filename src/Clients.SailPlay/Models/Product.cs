using Newtonsoft.Json;

namespace Clients.SailPlay.Models;

/// <summary>Позиция корзины покупки.</summary>
public class Product
{
    /// <summary>
    /// JsonProperty fixes the serialized names, so the C# properties can be renamed without
    /// changing the payload.
    /// </summary>
    [JsonProperty("id")] public int Id { get; set; }
    [JsonProperty("sku")] public string Sku { get; set; }
    [JsonProperty("quantity")] public decimal Quantity { get; set; }
    [JsonProperty("price")] public decimal Price { get; set; }
    [JsonProperty("is_modifier")] public bool IsModifier { get; set; }
    [JsonProperty("parent_position_num")] public int ParentPositionNum { get; set; }
}
