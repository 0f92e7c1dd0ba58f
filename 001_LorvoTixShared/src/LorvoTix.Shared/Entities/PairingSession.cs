/*
 * Entity for one pairing attempt: a pairing code tied to a machine id, starting as Pending with an
 * expiry time, while DeviceId, TenantId and ApprovedAt stay null until they are filled in.
 */
using LorvoTix.Shared.Enums;

namespace LorvoTix.Shared.Entities;

public class PairingSession
{
    public Guid Id { get; set; }
    public string PairingCode { get; set; } = string.Empty;
    public string MachineId { get; set; } = string.Empty;
    public string? PlayerVersion { get; set; }
    public PairingSessionStatus Status { get; set; } = PairingSessionStatus.Pending;
    public Guid? DeviceId { get; set; }
    public Guid? TenantId { get; set; }
    public DateTime ExpiresAt { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime? ApprovedAt { get; set; }

    // Navigation
    public Device? Device { get; set; }
}
