/*
 * Immutable value record with a device's identity, status, sync and manifest counters, and its
 * display and power-schedule settings.
 */
using LorvoTix.Shared.Enums;
using LorvoTix.Shared.Scheduling;

namespace LorvoTix.Shared.DTOs.Devices;

/// <summary>
/// The trailing settings are optional and take the same defaults as UpdateDeviceRequest, so callers
/// can leave them out.
/// </summary>
public record DeviceDto(
    Guid Id,
    string Name,
    string? Location,
    string? Description,
    DeviceStatus Status,
    bool IsRevoked,
    DateTime? LastSeenAt,
    DateTime? LastSyncAt,
    string? PlayerVersion,
    int CurrentManifestVersion,
    int ActiveMediaCount,
    DateTime CreatedAt,
    int? DefaultImageDurationSeconds = null,
    ScreenOrientation Orientation = ScreenOrientation.Landscape,
    bool MuteAudio = false,
    bool PowerScheduleEnabled = false,
    int? PowerOnMinutes = null,
    int? PowerOffMinutes = null,
    int PowerDays = PowerSchedule.MondayThroughSaturday,
    string? PowerTimeZoneId = null);
