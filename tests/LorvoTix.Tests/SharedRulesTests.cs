/*
 * Pins the pure rules in LorvoTix.Shared with fixed UTC instants, calling each static helper
 * directly with no shared state. The expected values are the contract those helpers keep: closed
 * hours and clock parsing, the playback window and playlist version, device presence, orientation,
 * live-app topics and queue labels.
 */
using LorvoTix.Shared;
using LorvoTix.Shared.DTOs.Devices;
using LorvoTix.Shared.DTOs.Queue;
using LorvoTix.Shared.Enums;
using LorvoTix.Shared.Scheduling;

namespace LorvoTix.Tests;

public class SharedRulesTests
{
    // 2026-12-07 é segunda-feira; 2026-12-06, domingo.
    private static DateTime Utc(int day, int hour, int minute = 0) => new(2026, 12, day, hour, minute, 0, DateTimeKind.Utc);

    [Fact]
    public void PowerSchedule_ParsesAndFormatsClock()
    {
        Assert.True(PowerSchedule.TryParseClock("08:30", out var plain));
        Assert.True(PowerSchedule.TryParseClock("08:30:00", out var withSeconds));
        // Clocks are minutes since midnight: 8 × 60 + 30 = 510, with seconds accepted but dropped.
        // The same unit gives 480 (08:00), 1080 (18:00), 1200 (20:00) and 360 (06:00) below.
        Assert.Equal((510, 510), (plain, withSeconds));
        Assert.Equal("08:30", PowerSchedule.FormatClock(plain));
        Assert.Equal("", PowerSchedule.FormatClock(null));

        foreach (var bad in new[] { "24:00", "08:60", "8", "ab:00", null })
            Assert.False(PowerSchedule.TryParseClock(bad, out _));
    }

    [Fact]
    public void PowerSchedule_IsClosed_SameDayWindowEdges()
    {
        // The screen stays on from start inclusive to end exclusive, so 08:00 is open and 18:00 is
        // already closed.
        bool Closed(int hour, int minute) => PowerSchedule.IsClosed(Utc(7, hour, minute), true, 480, 1080, 126, "UTC");

        Assert.True(Closed(7, 59));
        Assert.False(Closed(8, 0));
        Assert.False(Closed(17, 59));
        Assert.True(Closed(18, 0));
    }

    [Fact]
    public void PowerSchedule_IsClosed_OvernightWindow()
    {
        // An end earlier than the start wraps past midnight. From 20:00 to 06:00 the screen stays
        // open at 23:00 and at 05:00 the next day, and it is closed from 06:00 until 20:00.
        bool Closed(int day, int hour) => PowerSchedule.IsClosed(Utc(day, hour), true, 1200, 360, 126, "UTC");

        Assert.False(Closed(7, 23));
        Assert.False(Closed(8, 5));
        Assert.True(Closed(8, 6));
        Assert.True(Closed(8, 19));
        Assert.False(Closed(8, 20));
    }

    [Fact]
    public void PowerSchedule_IsClosed_DaysMaskEqualClocksAndDisabled()
    {
        // The Sunday falls outside MondayThroughSaturday, so the screen counts as closed all day,
        // even at 10:00 inside the clock window.
        Assert.True(PowerSchedule.IsClosed(Utc(6, 10), true, 480, 1080, PowerSchedule.MondayThroughSaturday, "UTC"));
        // Equal start and end mean no closed hours at all, not an empty open window.
        Assert.False(PowerSchedule.IsClosed(Utc(7, 3), true, 480, 480, 126, "UTC"));
        // A disabled schedule or an unset clock never closes the screen, whatever the day.
        Assert.False(PowerSchedule.IsClosed(Utc(6, 3), false, 480, 1080, 126, "UTC"));
        Assert.False(PowerSchedule.IsClosed(Utc(6, 3), true, null, 1080, 126, "UTC"));
    }

    [Fact]
    public void PowerSchedule_EmptyOrUnknownZoneFallsBackToSaoPaulo()
    {
        // Unknown and blank zone ids resolve to DefaultTimeZoneId instead of failing.
        Assert.Equal(PowerSchedule.DefaultTimeZoneId, PowerSchedule.ResolveTimeZone("Mars/Olympus").Id);
        Assert.Equal(PowerSchedule.DefaultTimeZoneId, PowerSchedule.ResolveTimeZone(" ").Id);

        // 10:30 UTC são 07:30 em São Paulo: antes das 08:00.
        Assert.True(PowerSchedule.IsClosed(Utc(7, 10, 30), true, 480, 1080, 126, null));
    }

    [Fact]
    public void PlaybackWindow_StartIncludedEndExcludedUnspecifiedAsUtc()
    {
        var start = Utc(7, 10);
        var end = Utc(7, 12);

        // Start is inclusive down to the tick and end is exclusive. A missing bound leaves that
        // side open, so two nulls are playable at any instant.
        Assert.True(MediaPlaybackWindow.IsPlayableNow(start, end, start));
        Assert.False(MediaPlaybackWindow.IsPlayableNow(start, end, start.AddTicks(-1)));
        Assert.False(MediaPlaybackWindow.IsPlayableNow(start, end, end));
        Assert.True(MediaPlaybackWindow.IsPlayableNow(null, null, end));

        // A start with Unspecified kind is read as UTC, not local time, so it matches the same UTC
        // instant exactly.
        var unspecified = DateTime.SpecifyKind(start, DateTimeKind.Unspecified);
        Assert.True(MediaPlaybackWindow.IsPlayableNow(unspecified, null, start));
        Assert.False(MediaPlaybackWindow.IsPlayableNow(unspecified, null, start.AddMinutes(-1)));
        Assert.Equal(DateTimeKind.Utc, MediaPlaybackWindow.AsUtc(unspecified).Kind);
    }

    [Fact]
    public void PlaybackWindow_ValidateRefusesEndNotAfterStart()
    {
        var start = Utc(7, 10);

        // Validate returns a non-null result when end equals or precedes start, and null for a
        // valid window or one with no end.
        Assert.NotNull(MediaPlaybackWindow.Validate(start, start));
        Assert.NotNull(MediaPlaybackWindow.Validate(start, start.AddHours(-1)));
        Assert.Null(MediaPlaybackWindow.Validate(start, start.AddHours(1)));
        Assert.Null(MediaPlaybackWindow.Validate(start, null));
    }

    [Fact]
    public void PlaylistVersion_SameSetSameNumberBaseInLeadingDigits()
    {
        Guid a = Guid.NewGuid(), b = Guid.NewGuid(), c = Guid.NewGuid();
        // The ids change the result but their order does not. The base sits from the 100000 digit
        // up, so version / 100000 gives back 7, and a negative base such as -3 gives 0 there.
        var version = MediaPlaybackWindow.ComputePlaylistVersion(7, [a, b]);

        Assert.Equal(version, MediaPlaybackWindow.ComputePlaylistVersion(7, [b, a]));
        Assert.NotEqual(version, MediaPlaybackWindow.ComputePlaylistVersion(7, [a, c]));
        Assert.Equal(7, version / 100000);
        Assert.Equal(0, MediaPlaybackWindow.ComputePlaylistVersion(-3, [a]) / 100000);
    }

    [Fact]
    public void DevicePresence_KeepsAdminDecisionsAndDerivesOnlineFromLastSeen()
    {
        var now = Utc(7, 10);

        // Pending and Revoked stay as stored. Other statuses are recomputed from last-seen: Online
        // within two minutes of now inclusive, Offline one second past that or when never seen.
        Assert.Equal(DeviceStatus.Pending, DevicePresence.Resolve(DeviceStatus.Pending, now, now));
        Assert.Equal(DeviceStatus.Revoked, DevicePresence.Resolve(DeviceStatus.Revoked, now, now));
        Assert.Equal(DeviceStatus.Online, DevicePresence.Resolve(DeviceStatus.Offline, now.AddMinutes(-2), now));
        Assert.Equal(DeviceStatus.Offline, DevicePresence.Resolve(DeviceStatus.Online, now.AddMinutes(-2).AddSeconds(-1), now));
        Assert.Equal(DeviceStatus.Offline, DevicePresence.Resolve(DeviceStatus.Online, null, now));

        // WithLiveStatus changes only Status, here from the stored Online to Offline, and leaves
        // the rest of the record equal.
        var device = new DeviceDto(Guid.NewGuid(), "Recepção", null, null, DeviceStatus.Online, false,
            DateTime.UtcNow.AddHours(-1), null, "1.0.17", 3, 1, now);
        Assert.Equal(device with { Status = DeviceStatus.Offline }, device.WithLiveStatus());
    }

    [Fact]
    public void ScreenOrientation_FromSizeAndUnify()
    {
        // Portrait when height exceeds width, Landscape the other way, and null for a near-square
        // 1000×1050 screen or a zero dimension.
        Assert.Equal(ScreenOrientation.Portrait, ScreenOrientationInfo.FromSize(1080, 1920));
        Assert.Equal(ScreenOrientation.Landscape, ScreenOrientationInfo.FromSize(1920, 1080));
        Assert.Null(ScreenOrientationInfo.FromSize(1000, 1050));
        Assert.Null(ScreenOrientationInfo.FromSize(0, 1080));
        Assert.Equal(("Vertical", "Horizontal"), (ScreenOrientationInfo.Label(ScreenOrientation.Portrait), ScreenOrientationInfo.Label(ScreenOrientation.Landscape)));

        // Unify skips nulls and returns the one orientation left. It returns null on a mix or when
        // nothing is known.
        Assert.Equal(ScreenOrientation.Portrait, ScreenOrientationInfo.Unify([ScreenOrientation.Portrait, null, ScreenOrientation.Portrait]));
        Assert.Null(ScreenOrientationInfo.Unify([ScreenOrientation.Portrait, ScreenOrientation.Landscape]));
        Assert.Null(ScreenOrientationInfo.Unify([null]));
    }

    [Fact]
    public void LiveApps_TopicFromStorageAndTypeRules()
    {
        // News reads its topic after the APP:NEWS: prefix and falls back to general without it.
        // Weather and Lottery fall back to local and br, and Image, not a live app, gets null
        // whatever the value.
        Assert.Equal("saude", LiveApps.TopicFromStorage(MediaType.News, "APP:NEWS:saude"));
        Assert.Equal("general", LiveApps.TopicFromStorage(MediaType.News, "saude"));
        Assert.Equal("local", LiveApps.TopicFromStorage(MediaType.Weather, null));
        Assert.Equal("br", LiveApps.TopicFromStorage(MediaType.Lottery, "x"));
        Assert.Null(LiveApps.TopicFromStorage(MediaType.Image, "app:news:saude"));

        Assert.True(MediaType.Playlist.IsFileless() && !MediaType.Playlist.IsLiveApp());
        Assert.True(MediaType.Weather.IsLiveApp() && MediaType.Weather.HasSlideDuration());
        Assert.False(MediaType.Image.IsFileless() || MediaType.Video.HasSlideDuration());
    }

    [Fact]
    public void QueueBoard_FormatLabel()
    {
        // Numbers are zero-padded to three digits, and true puts a P before the padded number.
        Assert.Equal("003", QueueBoardDto.FormatLabel(3, false));
        Assert.Equal("P012", QueueBoardDto.FormatLabel(12, true));
    }
}
