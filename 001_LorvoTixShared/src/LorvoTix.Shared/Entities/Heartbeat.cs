/*
 * Entity storing one heartbeat report from a device: player version, player state (Unknown by
 * default), current media, local manifest version and free disk bytes, stamped with its UTC
 * creation time.
 */
using LorvoTix.Shared.Enums;

namespace LorvoTix.Shared.Entities;

public class Heartbeat
{
    public Guid Id { get; set; }
    public Guid TenantId { get; set; }
    public Guid DeviceId { get; set; }
    public string? PlayerVersion { get; set; }
    public PlayerState PlayerState { get; set; } = PlayerState.Unknown;
    public Guid? CurrentMediaId { get; set; }
    public int LocalManifestVersion { get; set; }
    public long? FreeDiskBytes { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

    // Navigation
    public Device Device { get; set; } = null!;
}
