// Exemplo da biblioteca compartilhada: cada regra chamada uma vez, com o que ela devolve.
using LorvoTix.Shared;
using LorvoTix.Shared.DTOs.Devices;
using LorvoTix.Shared.DTOs.Queue;
using LorvoTix.Shared.Enums;
using LorvoTix.Shared.Scheduling;

// Each shared helper is called once and its result printed. One UTC instant serves as "now" for
// both the power schedule and the playback window, and the orientation computed from a size is
// reused for labelling and unifying.
PowerSchedule.TryParseClock("08:30", out var on);
// The off time is given with seconds and the on time without, so both text forms reach the same
// parser.
PowerSchedule.TryParseClock("18:00:00", out var off);
var monday10h = new DateTime(2026, 12, 7, 13, 0, 0, DateTimeKind.Utc); // 10:00 em São Paulo
Console.WriteLine($"Energia {PowerSchedule.FormatClock(on)}–{PowerSchedule.FormatClock(off)}, "
    + $"desligada às 10:00 de segunda? {PowerSchedule.IsClosed(monday10h, true, on, off, PowerSchedule.MondayThroughSaturday, null)}");

var start = new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc);
var end = start.AddDays(7);
// The instant checked against the power schedule is reused here as the moment tested against the
// window.
Console.WriteLine($"Janela {start:d}–{end:d} reproduzível em {monday10h:d}? {MediaPlaybackWindow.IsPlayableNow(start, end, monday10h)}");
// End and start are passed swapped to print what Validate reports for an inverted window.
Console.WriteLine($"Janela invertida: {MediaPlaybackWindow.Validate(end, start)}");
Console.WriteLine($"PlaylistVersion: {MediaPlaybackWindow.ComputePlaylistVersion(3, [Guid.Parse("7d0f3a52-4c1e-4b8a-9f6d-2e5b8c1a9d40")])}");

var device = new DeviceDto(Guid.NewGuid(), "Recepção", null, null, DeviceStatus.Online, false,
    DateTime.UtcNow.AddMinutes(-5), null, "1.0.17", 1, 3, DateTime.UtcNow);
Console.WriteLine($"Visto há 5 min: {device.WithLiveStatus().Status}");

var orientation = ScreenOrientationInfo.FromSize(1080, 1920);
// Unify gets the computed orientation plus Landscape, and a null result prints as no consensus.
var unified = ScreenOrientationInfo.Unify([orientation, ScreenOrientation.Landscape]);
// Value on orientation relies on FromSize having returned an orientation for this size.
Console.WriteLine($"1080x1920: {orientation}, {ScreenOrientationInfo.Label(orientation!.Value)} ({ScreenOrientationInfo.Hint(orientation.Value)}); "
    + $"com uma horizontal: {unified?.ToString() ?? "sem consenso"}");

Console.WriteLine($"Tópico de \"app:news:saude\": {LiveApps.TopicFromStorage(MediaType.News, "app:news:saude")}; "
    + $"clima sem arquivo? {MediaType.Weather.IsFileless()}; vídeo tem duração de slide? {MediaType.Video.HasSlideDuration()}");
// FormatLabel is called with a one-digit and a two-digit number, with the flag off and then on.
Console.WriteLine($"Senhas: {QueueBoardDto.FormatLabel(3, false)} e {QueueBoardDto.FormatLabel(12, true)}");
