using System;

namespace Clients.SailPlay.Extensions;

/// <summary>Расширения для <see cref="Guid"/>.</summary>
public static class GuidExtensions
{
    /// <summary>Число из первых четырёх байт идентификатора.</summary>
    public static int ToInt32(this Guid guid) => BitConverter.ToInt32(guid.ToByteArray(), 0);
}
