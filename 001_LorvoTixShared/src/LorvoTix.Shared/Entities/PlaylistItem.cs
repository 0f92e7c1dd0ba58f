/*
 * Join row that places one MediaAsset inside a Playlist, at the position given by SortOrder.
 */
namespace LorvoTix.Shared.Entities;

public class PlaylistItem
{
    public Guid Id { get; set; }
    public Guid PlaylistId { get; set; }
    public Guid MediaAssetId { get; set; }
    public int SortOrder { get; set; }

    // Navigation
    public Playlist Playlist { get; set; } = null!;
    public MediaAsset MediaAsset { get; set; } = null!;
}
