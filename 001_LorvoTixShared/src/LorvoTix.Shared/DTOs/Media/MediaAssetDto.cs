using LorvoTix.Shared.Enums;

namespace LorvoTix.Shared.DTOs.Media;

/// <summary>
/// Media asset with its file metadata, status and optional app topic,
/// dimensions and orientation.
/// </summary>
public record MediaAssetDto(
    Guid Id,
    string OriginalFileName,
    MediaType MediaType,
    string MimeType,
    string Extension,
    long SizeBytes,
    double? DurationSeconds,
    string ChecksumSha256,
    MediaStatus Status,
    DateTime CreatedAt,
    string? AppTopic = null,
    int? Width = null,
    int? Height = null,
    ScreenOrientation? Orientation = null);
