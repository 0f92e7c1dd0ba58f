/*
 * Holds a request to rename a media file and an upload reply giving its id, type, size and
 * checksum.
 */
namespace LorvoTix.Shared.DTOs.Media;

using LorvoTix.Shared.Enums;

public record UpdateMediaNameRequest(
    string OriginalFileName
);

public record UploadMediaResponse(
    Guid MediaId,
    string OriginalFileName,
    MediaType MediaType,
    long SizeBytes,
    string Checksum
);
