/*
 * Tenant-scoped playlist entity with a name, a playback mode that defaults to Mixed, an Active
 * status by default, its own MediaAsset link and a set of PlaylistItem children.
 */
using LorvoTix.Shared.Enums;

namespace LorvoTix.Shared.Entities;

public class Playlist
{
    public Guid Id { get; set; }
    public Guid TenantId { get; set; }
    public string Name { get; set; } = string.Empty;
    public Guid MediaAssetId { get; set; }
    public PlaylistPlaybackMode PlaybackMode { get; set; } = PlaylistPlaybackMode.Mixed;
    public PlaylistStatus Status { get; set; } = PlaylistStatus.Active;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    public Guid CreatedByUserId { get; set; }

    // Navigation
    public MediaAsset MediaAsset { get; set; } = null!;
    /// <summary>
    /// Starts as an empty list, so items can be added without a null check; the order comes from
    /// each item's SortOrder, not from this collection.
    /// </summary>
    public ICollection<PlaylistItem> Items { get; set; } = new List<PlaylistItem>();
}
