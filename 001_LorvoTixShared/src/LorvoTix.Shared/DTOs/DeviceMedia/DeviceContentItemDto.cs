using LorvoTix.Shared.Enums;

namespace LorvoTix.Shared.DTOs.DeviceMedia;

/// <summary>
/// Item de conteúdo de um dispositivo, para a sincronização com o servidor.
/// </summary>
public record DeviceContentItemDto(
    Guid Id,
    Guid MediaAssetId,
    string OriginalFileName,
    MediaType MediaType,
    long SizeBytes,
    int SortOrder,
    DateTime AddedAt,
    double? DurationSeconds = null,
    DateTime? StartsAt = null,
    DateTime? EndsAt = null,
    int? ChildCount = null,
    PlaylistPlaybackMode? PlaybackMode = null);
