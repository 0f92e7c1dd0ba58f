using LorvoTix.Shared.Scheduling;

namespace LorvoTix.Player.Services;

/// <summary>
/// Relógio UTC do player sincronizado com o backend via heartbeat.
/// Usado em <see cref="MediaPlaybackWindow"/> para horários no fuso do servidor.
/// </summary>
public static class PlayerClock
{
    private static TimeSpan _offset = TimeSpan.Zero;

    public static void SyncFromServer(DateTime serverUtc)
    {
        // The offset is server time minus local time: server 12:00:05 against local 12:00:00 gives
        // +5s. It stays zero until the first sync.
        _offset = MediaPlaybackWindow.AsUtc(serverUtc) - DateTime.UtcNow;
    }

    public static DateTime UtcNow => DateTime.UtcNow + _offset;
}
