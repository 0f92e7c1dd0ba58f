/*
 * Per-device manifest record: a Version counter starting at 1, the last update time in UTC and the
 * optional updating user.
 */
namespace LorvoTix.Shared.Entities;

public class DeviceManifest
{
    public Guid Id { get; set; }
    public Guid TenantId { get; set; }
    public Guid DeviceId { get; set; }
    public int Version { get; set; } = 1;
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    public Guid? UpdatedByUserId { get; set; }

    // Navigation
    public Device Device { get; set; } = null!;
}
