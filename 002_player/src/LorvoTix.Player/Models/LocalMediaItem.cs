/*
 * Describes one media item stored on the device with its nested children; a time-window check
 * delegates to the shared scheduling helper, and a filter drops children that are themselves
 * playlists.
 */
using LorvoTix.Player.Services;
using LorvoTix.Shared.Enums;
using LorvoTix.Shared.Scheduling;

namespace LorvoTix.Player.Models;

public class LocalMediaItem
{
    public Guid MediaId { get; set; }
    public string FileName { get; set; } = string.Empty;
    public string LocalPath { get; set; } = string.Empty;
    public MediaType MediaType { get; set; }
    public string Checksum { get; set; } = string.Empty;
    public string AppTopic { get; set; } = string.Empty;
    public List<LocalMediaItem> Children { get; set; } = [];
    public long SizeBytes { get; set; }
    public double? DurationSeconds { get; set; }
    public int SortOrder { get; set; }
    public bool IsDownloaded { get; set; }
    public DateTime? StartsAt { get; set; }
    public DateTime? EndsAt { get; set; }
    public PlaylistPlaybackMode PlaybackMode { get; set; }

    /// <summary>
    /// Without a time argument, the player clock's current UTC time is used.
    /// </summary>
    public bool IsPlayableNow(DateTime? utcNow = null) =>
        MediaPlaybackWindow.IsPlayableNow(StartsAt, EndsAt, utcNow ?? PlayerClock.UtcNow);

    /// <summary>
    /// Only direct children are filtered; a kept child's own Children list is left as it is.
    /// </summary>
    public List<LocalMediaItem> PlayableChildren() =>
        Children.Where(c => c.MediaType != MediaType.Playlist).ToList();
}
