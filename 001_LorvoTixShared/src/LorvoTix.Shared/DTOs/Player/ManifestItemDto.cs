/*
 * Describes one downloadable media entry of a player manifest; the scheduling and playback fields
 * default to null, and Children nests further entries into a tree.
 */
using LorvoTix.Shared.Enums;

namespace LorvoTix.Shared.DTOs.Player;

public record ManifestItemDto(
    Guid MediaId,
    string FileName,
    MediaType MediaType,
    string Checksum,
    long SizeBytes,
    double? DurationSeconds,
    int SortOrder,
    string DownloadUrl,
    string? AppTopic = null,
    DateTime? StartsAt = null,
    DateTime? EndsAt = null,
    PlaylistPlaybackMode? PlaybackMode = null,
    List<ManifestItemDto>? Children = null);
