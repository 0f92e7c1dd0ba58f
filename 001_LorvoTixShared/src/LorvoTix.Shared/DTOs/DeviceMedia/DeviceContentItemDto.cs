using LorvoTix.Shared.Enums;

namespace LorvoTix.Shared.DTOs.DeviceMedia;

/// <summary>
/// Зміст: Елемент контенту на пристрої для синхронізації з сервером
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
