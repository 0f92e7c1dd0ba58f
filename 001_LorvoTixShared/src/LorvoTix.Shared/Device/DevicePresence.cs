using LorvoTix.Shared.Enums;

namespace LorvoTix.Shared;

/// <summary>
/// O status <b>gravado</b> do dispositivo não acompanha o tempo: ele só muda quando alguém
/// edita. Ao responder a lista e o detalhe de dispositivos, <b>derive</b> a presença a
/// partir do <c>LastSeenAt</c>.
/// </summary>
public static class DevicePresence
{
    /// <summary>Sem heartbeat por mais de 2 min, o dispositivo é tratado como offline.</summary>
    public static readonly TimeSpan OnlineWindow = TimeSpan.FromMinutes(2);

    /// <summary>
    /// <see cref="DeviceStatus.Pending"/> e <see cref="DeviceStatus.Revoked"/> são decisões
    /// explícitas de um admin, não saúde — nunca são sobrepostas pela presença.
    /// </summary>
    public static DeviceStatus Resolve(DeviceStatus stored, DateTime? lastSeenAt, DateTime? utcNow = null)
    {
        // Pending and Revoked return before the clock is read, so a fresh heartbeat never turns
        // them Online.
        if (stored is DeviceStatus.Pending or DeviceStatus.Revoked)
        {
            return stored;
        }

        var now = utcNow ?? DateTime.UtcNow;

        // A null LastSeenAt is Offline. Exactly 2 minutes old still counts as Online.
        // ToUniversalTime reads an Unspecified value as local time.
        return lastSeenAt is { } seen && now - seen.ToUniversalTime() <= OnlineWindow
            ? DeviceStatus.Online
            : DeviceStatus.Offline;
    }

    /// <summary>
    /// Reescreve só o <c>Status</c>: <c>LastSeenAt</c>, <c>LastSyncAt</c>,
    /// <c>PlayerVersion</c> e <c>CurrentManifestVersion</c> continuam sendo do banco, para o
    /// painel seguir mostrando quão velho está o dado.
    /// </summary>
    public static DTOs.Devices.DeviceDto WithLiveStatus(this DTOs.Devices.DeviceDto device)
        => device with { Status = Resolve(device.Status, device.LastSeenAt) };
}
