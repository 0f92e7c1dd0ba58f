/*
 * Carries only the editable device fields, so identity, status and sync data cannot be set through
 * it.
 */
using LorvoTix.Shared.Enums;
using LorvoTix.Shared.Scheduling;

namespace LorvoTix.Shared.DTOs.Devices;

/// <summary>
/// Settings left out fall back to the same defaults as DeviceDto.
/// </summary>
public record UpdateDeviceRequest(
    string Name,
    string? Location,
    string? Description,
    int? DefaultImageDurationSeconds = null,
    ScreenOrientation Orientation = ScreenOrientation.Landscape,
    bool MuteAudio = false,
    bool PowerScheduleEnabled = false,
    int? PowerOnMinutes = null,
    int? PowerOffMinutes = null,
    int PowerDays = PowerSchedule.MondayThroughSaturday,
    string? PowerTimeZoneId = null);
