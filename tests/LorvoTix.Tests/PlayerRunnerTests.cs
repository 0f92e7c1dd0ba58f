/*
 * Runs PlayerRunner, and in one test the built player process, against the server of a shared
 * StandInFixture. Each test writes content files through the fixture's Write, then drives
 * heartbeats, syncs, live-app refreshes and show steps directly. It checks the saved config, the
 * caches, Current and State, and lines in TestEnvironment.Logged or received by the fixture. The
 * fixture is created once for the whole class, so the constructor clears both the local
 * environment and the fixture's content before every test.
 */
using System.Diagnostics;
using LorvoTix.Player.Models;
using LorvoTix.Player.Services;
using LorvoTix.Shared.Enums;
using LorvoTix.Shared.Scheduling;

namespace LorvoTix.Tests;

public class PlayerRunnerTests : IClassFixture<StandInFixture>
{
    private readonly StandInFixture _standIn;

    public PlayerRunnerTests(StandInFixture standIn)
    {
        _standIn = standIn;
        TestEnvironment.Clear();
        standIn.ClearContent();
    }

    /// <summary>
    /// The runner and its ApiClientService get the same config instance, so settings and pairing
    /// written by the runner land in the object the client was built with.
    /// </summary>
    private PlayerRunner Runner(PlayerConfig? config = null) =>
        new(config ?? _standIn.Config, new ApiClientService(config ?? _standIn.Config));

    /// <summary>
    /// Each media file's content is its name. $$ raw strings keep single braces literal, so only
    /// {{…}} is interpolated into the manifest JSON.
    /// </summary>
    private void WriteImages(int version, params (Guid Id, string Name, int SortOrder)[] images)
    {
        foreach (var image in images) _standIn.Write($"media/{image.Id}.png", image.Name);
        _standIn.Write("manifest.json", $$"""
            { "version": {{version}}, "items": [ {{string.Join(",", images.Select(i =>
                $$"""{ "mediaId": "{{i.Id}}", "fileName": "{{i.Name}}", "mediaType": "Image", "sortOrder": {{i.SortOrder}} }"""))}} ] }
            """);
    }

    /// <summary>
    /// Records Current after each step; null marks a blank step.
    /// </summary>
    private static async Task<List<Guid?>> ShowAsync(PlayerRunner runner, int steps)
    {
        var shown = new List<Guid?>();
        for (var i = 0; i < steps; i++)
        {
            await runner.ShowNextAsync();
            shown.Add(runner.Current?.MediaId);
        }
        return shown;
    }

    private static bool WasLogged(string text)
    {
        // The shared log list is read under its lock, as at every read in this class.
        lock (TestEnvironment.Logged) return TestEnvironment.Logged.Any(line => line.Contains(text));
    }

    [Fact]
    public async Task Start_ProgramCreatesFoldersLogsToFileAndSavesPairing()
    {
        // A separate data folder keeps the child process away from the in-process TestEnvironment
        // data.
        var dataDir = TestEnvironment.DataRoot + "-start";
        Directory.CreateDirectory(Path.Combine(dataDir, "config"));
        // The config holds only the server URL, so the process starts unpaired and must print a
        // pairing code.
        File.WriteAllText(Path.Combine(dataDir, "config", "device.json"), $$"""{ "ApiBaseUrl": "{{_standIn.Url}}" }""");
        var start = new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "LorvoTix.Player.dll")])
        {
            RedirectStandardOutput = true,
        };
        start.Environment["LORVOTIX_DATA_DIR"] = dataDir;

        using var player = Process.Start(start)!;
        try
        {
            string? line;
            // Each read is bounded to 30 s; the loop ends at end of output or at the line
            // announcing the pairing.
            while ((line = await player.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(30))) != null
                   && !line.Contains("pareado"))
            {
                // The code is the six characters right after "pareamento: " in the logged line,
                // and it is claimed through the fixture.
                if (line.Split("pareamento: ") is [_, var rest]) await _standIn.ClaimAsync(rest[..6]);
            }
        }
        finally
        {
            // Killed in finally, so a timeout or failed assertion does not leave the player
            // running.
            player.Kill();
        }

        var saved = System.Text.Json.JsonSerializer.Deserialize<PlayerConfig>(File.ReadAllText(Path.Combine(dataDir, "config", "device.json")))!;
        Assert.True(saved.IsPaired);
        Assert.Equal(_standIn.Url, saved.ApiBaseUrl);
        Assert.True(Directory.Exists(Path.Combine(dataDir, "media")));
        // Exactly one log file must exist, and it must contain the pairing-code line.
        Assert.Contains("Código de pareamento", File.ReadAllText(Directory.GetFiles(Path.Combine(dataDir, "logs")).Single()));
    }

    [Fact]
    public async Task Pairing_ClaimedCodeIsSaved_UnclaimedLeavesPlayerUnpaired()
    {
        // Pairing through the fixture must leave the same device id, token and tenant in the saved
        // config.
        var paired = await _standIn.PairAsync();
        var saved = ConfigService.Load();
        Assert.Equal((paired.DeviceId, paired.DeviceToken, paired.TenantId), (saved.DeviceId, saved.DeviceToken, saved.TenantId));
        Assert.True(saved.IsPaired);

        var unclaimed = new PlayerConfig { ApiBaseUrl = _standIn.Url };
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(4));
        // Cancellation after 4 s is the only way out of PairAsync for a code nobody claims.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => Runner(unclaimed).PairAsync(cts.Token));
        Assert.False(unclaimed.IsPaired);
    }

    [Fact]
    public async Task Heartbeat_SyncsManifestMediaNewsAndDeviceSettings()
    {
        Guid a = Guid.NewGuid(), b = Guid.NewGuid(), news = Guid.NewGuid();
        _standIn.Write($"media/{a}.png", "imagem a");
        _standIn.Write($"media/{b}.png", "imagem b");
        // b is listed first but has sortOrder 1, so after sync the order is a, b, then the news
        // item.
        _standIn.Write("manifest.json", $$"""
            { "version": 3, "items": [
              { "mediaId": "{{b}}", "fileName": "b.png", "mediaType": "Image", "durationSeconds": 12, "sortOrder": 1 },
              { "mediaId": "{{a}}", "fileName": "a.png", "mediaType": "Image", "sortOrder": 0 },
              { "mediaId": "{{news}}", "fileName": "Saúde", "mediaType": "News", "appTopic": "saude", "sortOrder": 2 } ] }
            """);
        _standIn.Write("news/saude.json", """
            { "topic": "saude", "topicLabel": "Saúde", "fetchedAtUtc": "2026-12-10T12:00:00Z",
              "items": [ { "title": "Campanha de vacinação", "summary": "", "source": "Agência", "link": "" } ] }
            """);
        // Device settings: muted audio and a default image duration of 7 s.
        _standIn.Write("device.json", """{ "name": "Recepção", "muteAudio": true, "defaultImageDurationSeconds": 7 }""");
        var runner = Runner();

        // A single heartbeat triggers the full sync: downloads, news cache and saved version.
        await runner.HeartbeatAsync();

        // Media is saved as {MediaId}_{fileName}.
        Assert.Equal("imagem a", File.ReadAllText(Path.Combine(ConfigService.MediaDir, $"{a}_a.png")));
        Assert.True(PlaylistCache.TryReadVersion(out var version));
        Assert.Equal(MediaPlaybackWindow.ComputePlaylistVersion(3, [a, b, news]), version);
        Assert.Equal("Campanha de vacinação", NewsCache.Load("saude")!.Items.Single().Title);
        var saved = ConfigService.Load();
        Assert.Equal((true, 7), (saved.MuteAudio, saved.ImageDurationSeconds));

        // a has no duration, so it holds 7 s; b holds its own 12 s; then the news item, then back
        // to a.
        Assert.Equal(TimeSpan.FromSeconds(7), await runner.ShowNextAsync());
        Assert.Equal(TimeSpan.FromSeconds(12), await runner.ShowNextAsync());
        Assert.Equal([news, a], await ShowAsync(runner, 2));
        Assert.True(WasLogged("Campanha de vacinação"));
    }

    [Fact]
    public async Task LiveApps_FetchedCachedShownAndFetchedAgain()
    {
        void Weather(int temperature) => _standIn.Write("weather/sp.json", $$"""
            { "cityKey": "sp", "cityLabel": "São Paulo", "timezone": "America/Sao_Paulo", "fetchedAtUtc": "2026-12-10T12:00:00Z",
              "current": { "temperature": {{temperature}}, "humidity": 60, "windKmh": 8, "code": 0, "description": "Céu limpo", "icon": "sun" },
              "daily": [] }
            """);
        void Lottery() => _standIn.Write("lottery.json", """
            { "fetchedAtUtc": "2026-12-10T12:00:00Z", "games": [ { "gameKey": "megasena", "gameLabel": "Mega-Sena",
              "contest": 2900, "drawDate": "09/12/2026", "numbers": ["04", "15", "23", "37", "41", "58"] } ] }
            """);
        Weather(23);
        Lottery();
        // A playlist whose children are weather and lottery items, so the live-app walk must reach
        // children.
        _standIn.Write("manifest.json", $$"""
            { "version": 1, "items": [ { "mediaId": "{{Guid.NewGuid()}}", "fileName": "Informações", "mediaType": "Playlist", "sortOrder": 0,
              "children": [
                { "mediaId": "{{Guid.NewGuid()}}", "fileName": "Clima", "mediaType": "Weather", "appTopic": "sp", "sortOrder": 0 },
                { "mediaId": "{{Guid.NewGuid()}}", "fileName": "Loterias", "mediaType": "Lottery", "sortOrder": 1 } ] } ] }
            """);
        var runner = Runner();

        await runner.HeartbeatAsync();
        await ShowAsync(runner, 2);

        Assert.True(WasLogged("23°C, Céu limpo"));
        Assert.True(WasLogged("Mega-Sena: 04 15 23 37 41 58"));

        Weather(18);
        // The refresh rewrites the weather cache; after two shows the queue is back at the weather
        // child, which now shows 18.
        await runner.RefreshLiveAppsAsync();
        await runner.ShowNextAsync();
        Assert.True(WasLogged("18°C, Céu limpo"));

        // Caches vazios: a tela fica em branco; a próxima busca dos apps volta a exibir, mesmo sem versão nova.
        Directory.Delete(ConfigService.WeatherDir, true);
        Directory.Delete(ConfigService.LotteryDir, true);
        // Both caches are gone, so every item is skipped up to the skip limit and the step is
        // blank.
        Assert.Null(await runner.ShowNextAsync());
        await runner.RefreshLiveAppsAsync();
        await runner.ShowNextAsync();
        Assert.Equal(PlayerState.Playing, runner.State);

        // Sincronizou sem dados ao vivo: a fila fica vazia só até a próxima busca dos apps.
        Directory.Delete(ConfigService.WeatherDir, true);
        Directory.Delete(ConfigService.LotteryDir, true);
        Directory.Delete(Path.Combine(_standIn.Content, "weather"), true);
        File.Delete(Path.Combine(_standIn.Content, "lottery.json"));
        // The server has no live data either, so the sync leaves the caches empty and the rebuilt
        // queue ends up empty.
        await runner.SyncAsync();
        Assert.Null(await runner.ShowNextAsync());
        Weather(18);
        Lottery();
        // The queue is empty, so this refresh rebuilds it; the grade shows again without a new
        // manifest version.
        await runner.RefreshLiveAppsAsync();
        await runner.ShowNextAsync();
        Assert.Equal(PlayerState.Playing, runner.State);
    }

    [Fact]
    public async Task Screen_SkipsWhatCannotBeShownAndIsOffOutsideThePowerSchedule()
    {
        Guid a = Guid.NewGuid(), b = Guid.NewGuid();
        WriteImages(1, (a, "a.png", 0), (b, "b.png", 1));
        var runner = Runner();
        await runner.HeartbeatAsync();

        // The file disappears after sync: a is skipped at show time and b is shown twice.
        File.Delete(Path.Combine(ConfigService.MediaDir, $"{a}_a.png"));
        Assert.Equal([b, b], await ShowAsync(runner, 2));

        File.Delete(Path.Combine(ConfigService.MediaDir, $"{b}_b.png"));
        // With both files gone, the skip limit is reached and the runner goes Idle.
        Assert.Null(await runner.ShowNextAsync());
        Assert.Equal(PlayerState.Idle, runner.State);

        _standIn.Write("device.json", """
            { "name": "Recepção", "powerScheduleEnabled": true, "powerOnMinutes": 480, "powerOffMinutes": 1080, "powerDays": 0 }
            """);
        // The heartbeat applies the power-schedule settings, and the next step must switch the
        // screen off.
        await runner.HeartbeatAsync();
        Assert.Null(await runner.ShowNextAsync());
        Assert.Equal(PlayerState.ScreenOff, runner.State);
        Assert.True(WasLogged("tela desligada"));
    }

    [Fact]
    public async Task TicketCalls_ANewCallIsShownOnce()
    {
        void Call(string label, string calledAt) => _standIn.Write("queue.json", $$"""
            { "roomLabel": "Consultório 1", "nextNormal": 4, "nextPriority": 13, "recent": [],
              "current": { "label": "{{label}}", "isPriority": true, "number": 12, "roomLabel": "Triagem 1", "calledAtUtc": "{{calledAt}}" } }
            """);
        var runner = Runner();

        // Two steps see an identical call, which is logged once; changing only its call time makes
        // it new, for exactly two lines in total.
        Call("P012", "2026-12-10T12:00:00Z");
        await ShowAsync(runner, 2);
        Call("P012", "2026-12-10T12:05:00Z");
        await runner.ShowNextAsync();

        lock (TestEnvironment.Logged)
            Assert.Equal(2, TestEnvironment.Logged.Count(line => line.Contains("P012") && line.Contains("Triagem 1")));
    }

    [Fact]
    public async Task OfflineStart_ScreenStartsFromPlaylistCache()
    {
        var cached = new LocalMediaItem
        {
            MediaId = Guid.NewGuid(),
            FileName = "cache.png",
            LocalPath = Path.Combine(ConfigService.MediaDir, "cache.png"),
            MediaType = MediaType.Image,
        };
        File.WriteAllText(cached.LocalPath, "png");
        // A saved grade at version 5 whose file exists, which RunAsync loads before any server
        // contact.
        PlaylistCache.Save(5, [cached]);

        // Pareado, mas sem servidor: nada escuta na porta 1 do loopback.
        var offline = new PlayerConfig { DeviceId = _standIn.Config.DeviceId, DeviceToken = "x", ApiBaseUrl = "http://127.0.0.1:1" };
        var runner = Runner(offline);
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2));
        // RunAsync ends only through cancellation.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => runner.RunAsync(cts.Token));

        // The cached item was shown even though the server never answered.
        Assert.Equal(cached.MediaId, runner.Current?.MediaId);
        Assert.Equal(PlayerState.Playing, runner.State);
    }

    [Fact]
    public async Task RemoteLog_StartAndFailedDownloadAreSent()
    {
        var missing = Guid.NewGuid();
        // The manifest lists a media id with no file on the server, so the download fails.
        _standIn.Write("manifest.json", $$"""
            { "version": 1, "items": [ { "mediaId": "{{missing}}", "fileName": "sumiu.png", "mediaType": "Image", "sortOrder": 0 } ] }
            """);
        var runner = Runner();
        using var cts = new CancellationTokenSource();

        // Runs in the background, polls up to 100 times every 100 ms for two logs, then cancels.
        var run = runner.RunAsync(cts.Token);
        for (var i = 0; _standIn.PlayerLogs.Count < 2 && i < 100; i++) await Task.Delay(100);
        cts.Cancel();
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => run);

        Assert.Contains(_standIn.PlayerLogs, body => body.Contains("iniciado"));
        // The failure log must carry both the file name and the MediaId payload.
        Assert.Contains(_standIn.PlayerLogs, body => body.Contains("sumiu.png") && body.Contains(missing.ToString()));
    }
}
