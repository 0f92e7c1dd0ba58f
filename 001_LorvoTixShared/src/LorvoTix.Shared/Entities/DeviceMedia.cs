using LorvoTix.Shared.Enums;

namespace LorvoTix.Shared.Entities;

/// <summary>
/// Links a MediaAsset to a Device inside a tenant. StartsAt and EndsAt follow the UTC convention in
/// MediaPlaybackWindow.
/// </summary>
public class DeviceMedia
{
    public Guid Id { get; set; }
    public Guid TenantId { get; set; }
    public Guid DeviceId { get; set; }
    public Guid MediaAssetId { get; set; }
    public int SortOrder { get; set; }
    public DeviceMediaStatus Status { get; set; } = DeviceMediaStatus.Active;
    public DateTime AddedAt { get; set; } = DateTime.UtcNow;
    public Guid AddedByUserId { get; set; }
    public Guid? RemovedByUserId { get; set; }
    public DateTime? RemovedAt { get; set; }

    /// <summary>A mídia só vai ao ar a partir daqui. NULL = sem início.</summary>
    public DateTime? StartsAt { get; set; }

    /// <summary>Depois daqui a mídia sai do ar. NULL = sem fim.</summary>
    public DateTime? EndsAt { get; set; }

    // Navigation
    public Device Device { get; set; } = null!;
    public MediaAsset MediaAsset { get; set; } = null!;
}
