/*
 * Connection settings: the server base URL given to RestClient, plus the department id, key and
 * pin sent at login.
 */
namespace Clients.SailPlay.Models;

/// <summary>Настройки подключения к SailPlay.</summary>
public class SailPlayConfig
{
    public string Server { get; set; }
    public string PinCode { get; set; }
    public string StoreDepartmentId { get; set; }
    public string StoreDepartmentKey { get; set; }
}
