namespace Clients.SailPlay.Base;

/// <summary>Статус ответа SailPlay.</summary>
public enum SailPlayStatus : uint
{
    Error = 0,
    Ok = 1
}
