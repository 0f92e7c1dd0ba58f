/*
 * Immutable records for a device's status report to the server, the server's reply with its clock,
 * playlist version and power settings, and a versioned list of manifest items.
 */
using LorvoTix.Shared.Enums;

namespace LorvoTix.Shared.DTOs.Player;

/// <summary>
/// CurrentMediaId and FreeDiskBytes are nullable, so a report can leave them out.
/// </summary>
public record HeartbeatRequest(
    Guid DeviceId,
    string PlayerVersion,
    PlayerState PlayerState,
    Guid? CurrentMediaId,
    int LocalManifestVersion,
    long? FreeDiskBytes);

/// <summary>Relógio do servidor, versão da grade e ajustes do dispositivo.</summary>
public record HeartbeatResponse(
    DateTime ServerTimeUtc,
    int PlaylistVersion,
    bool MuteAudio,
    int? DefaultImageDurationSeconds,
    bool PowerScheduleEnabled,
    int? PowerOnMinutes,
    int? PowerOffMinutes,
    int PowerDays,
    string? PowerTimeZoneId);

public record ManifestResponse(int Version, List<ManifestItemDto> Items);
