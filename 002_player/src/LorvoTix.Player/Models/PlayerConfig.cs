/*
 * Holds the player's settings: device pairing credentials, server address, audio and admin
 * options, image timing, power schedule, and sync and heartbeat intervals, with power-day and
 * time-zone defaults taken from the shared power schedule.
 */
using LorvoTix.Shared.Scheduling;

namespace LorvoTix.Player.Models;

public class PlayerConfig
{
    public string? DeviceId { get; set; }
    public string? DeviceToken { get; set; }
    /// <summary>
    /// Paired only when both the id and the token are non-empty; a null or empty value in either
    /// one counts as unpaired.
    /// </summary>
    public bool IsPaired => !string.IsNullOrEmpty(DeviceId) && !string.IsNullOrEmpty(DeviceToken);
    public string? TenantId { get; set; }
    public string ApiBaseUrl { get; set; } = "https://api.lorvotix.example";
    public bool MuteAudio { get; set; }
    public string AdminPasswordHash { get; set; } = string.Empty;
    public int ImageDurationSeconds { get; set; } = 15;
    public bool PowerScheduleEnabled { get; set; }
    public int? PowerOnMinutes { get; set; }
    public int? PowerOffMinutes { get; set; }
    public int PowerDays { get; set; } = PowerSchedule.MondayThroughSaturday;
    public string PowerTimeZoneId { get; set; } = PowerSchedule.DefaultTimeZoneId;
    public int SyncIntervalSeconds { get; set; } = 60;
    public int HeartbeatIntervalSeconds { get; set; } = 30;
    public string PlayerVersion { get; set; } = "1.0.17";
}
