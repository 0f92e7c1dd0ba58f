/*
 * Runs a player device end to end. RunAsync first fills the screen queue from the saved grade
 * cache, so something can show before the server answers, and pairs the device if needed. It then
 * loops over three deadlines: heartbeat, live-app refresh and the next screen step, sleeping until
 * the earliest is due. A heartbeat syncs the clock and device settings. When the server's playlist
 * version differs from the cached one, SyncAsync downloads the manifest and media, refreshes the
 * live-app caches, saves the cache and rebuilds the queue. The queue is only ever rebuilt from
 * PlaylistCache.Load, not from _items, so only entries with an existing file or live cache get in.
 */
using System.Text.Json;
using LorvoTix.Player.Models;
using LorvoTix.Shared;
using LorvoTix.Shared.DTOs.Lottery;
using LorvoTix.Shared.DTOs.Player;
using LorvoTix.Shared.DTOs.Queue;
using LorvoTix.Shared.DTOs.Weather;
using LorvoTix.Shared.Enums;
using LorvoTix.Shared.Scheduling;
using Serilog;

namespace LorvoTix.Player.Services;

/// <summary>
/// Junta os serviços do player: pareamento, heartbeat, manifesto, apps ao vivo, senhas e tela.
/// A tela é um stand-in de console (o PlayerForm não está neste repositório): uma linha de
/// log para cada item exibido.
/// </summary>
sealed class PlayerRunner(PlayerConfig config, ApiClientService api)
{
    /// <summary>
    /// Serves both as the status poll period during pairing and as the pause before asking for a
    /// new session after one fails or expires.
    /// </summary>
    private static readonly TimeSpan PairingPollInterval = TimeSpan.FromSeconds(3);
    /// <summary>
    /// Hold time RunAsync uses when ShowNextAsync returns null, so a blank or switched-off screen
    /// is rechecked every 5 s.
    /// </summary>
    private static readonly TimeSpan IdleStep = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Display order; its contents are replaced only in RunAsync and ResetQueue, each time from
    /// PlaylistCache.Load filtered to items inside their playback window now.
    /// </summary>
    private readonly ScreenQueue _queue = new();
    /// <summary>Grade completa da última sincronização (ou do cache), base dos apps ao vivo.</summary>
    private List<LocalMediaItem> _items = [];
    /// <summary>
    /// Count of consecutive items Describe could not render. A successful show or
    /// RefreshLiveAppsAsync resets it. Once it reaches the queue's SkipLimit, ShowNextAsync stays
    /// blank on every call until the next live-app refresh.
    /// </summary>
    private int _skipped;
    /// <summary>
    /// Last ticket call logged, so a board that keeps returning an equal call is logged only once.
    /// </summary>
    private QueueCallDto? _lastCall;

    /// <summary>
    /// Sent in every heartbeat; changed only by ShowNextAsync and Blank.
    /// </summary>
    public PlayerState State { get; private set; } = PlayerState.Unknown;
    public LocalMediaItem? Current { get; private set; }
    /// <summary>
    /// Code of the latest pairing session; null when creating a session failed, and never cleared
    /// after pairing succeeds.
    /// </summary>
    public string? PairingCode { get; private set; }

    public async Task RunAsync(CancellationToken ct)
    {
        Log.Information("LorvoTix Player {Version} iniciando em {DataRoot}", config.PlayerVersion, ConfigService.DataRoot);

        // Início offline: a tela abre com a última grade antes do servidor responder.
        _items = PlaylistCache.Load();
        // Only items inside their playback window enter the queue, so the first show step can run
        // even if the server never answers.
        _queue.Reset(_items.Where(i => i.IsPlayableNow()).ToList());

        // Blocks until paired or cancelled; no heartbeat or show step runs before that, so an
        // unpaired device shows nothing, not even the cached grade.
        if (!config.IsPaired) await PairAsync(ct);
        await api.SendLogAsync("Information", $"Player {config.PlayerVersion} iniciado");

        var nextHeartbeat = DateTime.UtcNow;
        // Heartbeat and show are due at once, so the first pass may sync before showing; live apps
        // first wait a full SyncIntervalSeconds, since a sync already refreshes them.
        var nextLiveApps = DateTime.UtcNow.AddSeconds(config.SyncIntervalSeconds);
        var nextShow = DateTime.UtcNow;
        while (true)
        {
            var now = DateTime.UtcNow;
            if (now >= nextHeartbeat)
            {
                await HeartbeatAsync();
                nextHeartbeat = now.AddSeconds(config.HeartbeatIntervalSeconds);
            }
            if (now >= nextLiveApps)
            {
                await RefreshLiveAppsAsync();
                nextLiveApps = now.AddSeconds(config.SyncIntervalSeconds);
            }
            // A null result (screen off or nothing showable) falls back to IdleStep; otherwise the
            // item's hold time, e.g. 12 s for an item with DurationSeconds 12.
            if (now >= nextShow) nextShow = now + (await ShowNextAsync() ?? IdleStep);

            // Time until the earliest of the three deadlines; one already past gives a zero wait.
            // The loop has no exit condition of its own: cancelling ct makes this Task.Delay throw
            // OperationCanceledException.
            var wait = new[] { nextHeartbeat, nextLiveApps, nextShow }.Min() - DateTime.UtcNow;
            await Task.Delay(wait > TimeSpan.Zero ? wait : TimeSpan.Zero, ct);
        }
    }

    /// <summary>
    /// The outer loop requests sessions until config is paired; the inner loop polls one session's
    /// status every 3 s. A failed session request counts as expired, so polling is skipped and a
    /// new code is requested after a pause.
    /// </summary>
    public async Task PairAsync(CancellationToken ct)
    {
        while (!config.IsPaired)
        {
            var session = await api.CreatePairingSessionAsync();
            PairingCode = session?.PairingCode;
            if (session != null)
                Log.Information("Código de pareamento: {Code} (válido até {ExpiresAt:HH:mm} UTC)", session.PairingCode, session.ExpiresAt);

            var status = session == null ? PairingSessionStatus.Expired : PairingSessionStatus.Pending;
            while (status == PairingSessionStatus.Pending)
            {
                await Task.Delay(PairingPollInterval, ct);
                // session is not null here, because status starts as Pending only when a session
                // was created.
                var res = await api.GetPairingStatusAsync(session!.PairingCode);
                // A null status reply is treated as expiry and ends this session; a Pending reply
                // keeps polling.
                status = res?.Status ?? PairingSessionStatus.Expired;
                if (res?.Status != PairingSessionStatus.Approved) continue;

                // Credentials and tenant are written into the shared config and saved to disk;
                // status is now Approved, so the inner loop ends and the outer loop rechecks
                // IsPaired.
                config.DeviceId = res.DeviceId?.ToString();
                config.DeviceToken = res.DeviceToken;
                config.TenantId = res.TenantId?.ToString();
                ConfigService.Save(config);
                Log.Information("Dispositivo pareado: {DeviceId}", config.DeviceId);
            }

            if (!config.IsPaired) await Task.Delay(PairingPollInterval, ct);
        }
    }

    /// <summary>
    /// A null reply, such as when no server answers, leaves config, caches and queue untouched,
    /// which keeps the player running offline.
    /// </summary>
    public async Task HeartbeatAsync()
    {
        // Compares against the version stored with the grade cache, the same value SyncAsync
        // saves.
        PlaylistCache.TryReadVersion(out var version);
        var res = await api.SendHeartbeatAsync(State, Current?.MediaId, version, FreeDiskBytes());
        if (res == null) return;

        // The clock is adjusted first, so the power-schedule check in ShowNextAsync uses server
        // time.
        PlayerClock.SyncFromServer(res.ServerTimeUtc);
        ApplySettings(res);
        // Any difference, higher or lower, triggers a full sync.
        if (res.PlaylistVersion != version) await SyncAsync();
    }

    /// <summary>
    /// Copies server device settings into config. It saves the file only when something changed,
    /// found by comparing the JSON of the whole config before and after.
    /// </summary>
    private void ApplySettings(HeartbeatResponse res)
    {
        var before = JsonSerializer.Serialize(config);
        config.MuteAudio = res.MuteAudio;
        // A null default duration keeps the local value; a null time zone falls back to the
        // schedule's default.
        if (res.DefaultImageDurationSeconds is int seconds) config.ImageDurationSeconds = seconds;
        config.PowerScheduleEnabled = res.PowerScheduleEnabled;
        config.PowerOnMinutes = res.PowerOnMinutes;
        config.PowerOffMinutes = res.PowerOffMinutes;
        config.PowerDays = res.PowerDays;
        config.PowerTimeZoneId = res.PowerTimeZoneId ?? PowerSchedule.DefaultTimeZoneId;
        if (JsonSerializer.Serialize(config) == before) return;

        ConfigService.Save(config);
        Log.Information("Ajustes do dispositivo atualizados");
    }

    public async Task SyncAsync()
    {
        var manifest = await api.GetManifestAsync();
        // A failed manifest request keeps the current grade, caches and queue.
        if (manifest == null) return;

        // (MediaId, Checksum) pairs across the whole current tree, children included. ToLocalAsync
        // reuses a file only when its pair is here, so a changed checksum forces a new download.
        var known = Flatten(_items).Select(i => (i.MediaId, i.Checksum)).ToHashSet();
        var items = new List<LocalMediaItem>();
        foreach (var dto in manifest.Items.OrderBy(i => i.SortOrder))
            items.Add(await ToLocalAsync(dto, known));

        _items = items;
        // Order matters because PlaylistCache.Load drops live items without cached data. Live
        // caches for the new grade are fetched before the cache is saved and the queue rebuilt.
        await RefreshLiveAppsAsync();
        PlaylistCache.Save(manifest.Version, items);
        ResetQueue();
    }

    /// <summary>Fila a partir da grade em cache: só o que tem arquivo ou cache ao vivo e está na janela agora.</summary>
    private void ResetQueue() => _queue.Reset(PlaylistCache.Load().Where(i => i.IsPlayableNow()).ToList());

    /// <summary>
    /// Builds one local item and, recursively, its children in SortOrder. File-backed media is
    /// stored as MediaDir/{MediaId}_{FileName}, e.g. a.png with id X becomes X_a.png.
    /// </summary>
    private async Task<LocalMediaItem> ToLocalAsync(ManifestItemDto dto, HashSet<(Guid, string)> known)
    {
        var item = new LocalMediaItem
        {
            MediaId = dto.MediaId,
            FileName = dto.FileName,
            MediaType = dto.MediaType,
            Checksum = dto.Checksum,
            AppTopic = dto.AppTopic ?? "",
            SizeBytes = dto.SizeBytes,
            DurationSeconds = dto.DurationSeconds,
            SortOrder = dto.SortOrder,
            StartsAt = dto.StartsAt,
            EndsAt = dto.EndsAt,
            PlaybackMode = dto.PlaybackMode ?? PlaylistPlaybackMode.Mixed,
        };
        foreach (var child in (dto.Children ?? []).OrderBy(c => c.SortOrder))
            item.Children.Add(await ToLocalAsync(child, known));
        // Types that IsFileless reports get no LocalPath and no download.
        if (dto.MediaType.IsFileless()) return item;

        // Mesmo nome que o ScanMediaDir lê de volta: o GUID antes do primeiro "_".
        item.LocalPath = Path.Combine(ConfigService.MediaDir, $"{dto.MediaId}_{dto.FileName}");
        // && binds before ||: an existing file with an unchanged checksum is reused, otherwise it
        // is downloaded. A failed download still keeps the item in the grade with IsDownloaded
        // false, and an error log carrying the MediaId goes to the server.
        item.IsDownloaded = File.Exists(item.LocalPath) && known.Contains((dto.MediaId, dto.Checksum))
            || await api.DownloadMediaAsync(dto.MediaId, item.LocalPath);
        if (!item.IsDownloaded)
            await api.SendLogAsync("Error", $"Falha ao baixar a mídia {dto.FileName}", new { dto.MediaId });
        return item;
    }

    /// <summary>Busca de novo notícias, clima e loterias da grade e grava nos caches que o PlaylistCache lê.</summary>
    public async Task RefreshLiveAppsAsync()
    {
        // Walks every item, playlist children included. A failed fetch (null) leaves the previous
        // cache in place. Each lottery item fetches the same board into the single key "br".
        foreach (var item in Flatten(_items))
        {
            if (item.MediaType == MediaType.News)
            {
                var topic = PlaylistCache.ResolveTopic(item);
                if (await api.GetNewsAsync(topic) is { } news) NewsCache.Save(topic, news);
            }
            else if (item.MediaType == MediaType.Weather)
            {
                // The resolved city is both the request parameter and the cache key, and Describe
                // resolves it with the same arguments.
                var city = PlaylistCache.ResolveTopic(item, "local", "weather:");
                if (await api.GetWeatherAsync(city) is { } weather) JsonAppCache.Save(ConfigService.WeatherDir, city, weather);
            }
            else if (item.MediaType == MediaType.Lottery && await api.GetLotteryAsync() is { } lottery)
            {
                JsonAppCache.Save(ConfigService.LotteryDir, "br", lottery);
            }
        }
        // Caches novos: a tela volta a tentar o que tinha pulado ou deixado fora da fila.
        _skipped = 0;
        // A non-empty queue is kept so its position survives. An empty one is rebuilt, so items
        // dropped for lack of live data can return without a new manifest version.
        if (_queue.IsEmpty) ResetQueue();
    }

    /// <summary>
    /// Um passo da tela: exibe o item atual da fila e avança. Devolve por quanto tempo
    /// segurá-lo; null com a tela desligada ou sem nada que possa ser exibido.
    /// </summary>
    public async Task<TimeSpan?> ShowNextAsync()
    {
        // Ticket calls are checked on every step, even while the screen is off.
        await ShowTicketCallAsync();
        if (PowerSchedule.IsClosed(PlayerClock.UtcNow, config.PowerScheduleEnabled, config.PowerOnMinutes,
                config.PowerOffMinutes, config.PowerDays, config.PowerTimeZoneId))
            return Blank(PlayerState.ScreenOff, "Fora do horário de funcionamento: tela desligada");

        // Each item is advanced past before being judged, so a broken one is not retried at once.
        // Skips accumulate across calls: two broken images with a limit of 10 are each tried five
        // times, then the screen goes Idle.
        while (_skipped < _queue.SkipLimit && _queue.CurrentPlayable is { } item)
        {
            _queue.Advance();
            if (Describe(item) is not { } shown)
            {
                _skipped++;
                Log.Warning("Não foi possível exibir {FileName} ({Type}), pulando", item.FileName, item.MediaType);
                continue;
            }

            _skipped = 0;
            Current = item;
            State = PlayerState.Playing;
            Log.Information("Exibindo {Type}: {Shown}", item.MediaType, shown);
            // The item's own duration, else the configured image duration; e.g. no DurationSeconds
            // and a device default of 7 gives 7 s.
            return TimeSpan.FromSeconds(item.DurationSeconds ?? config.ImageDurationSeconds);
        }

        return Blank(PlayerState.Idle, "Nada para exibir até a próxima sincronização");
    }

    private TimeSpan? Blank(PlayerState state, string message)
    {
        // Logs only when the state changes, so idle steps every 5 s don't repeat the message;
        // clearing Current makes heartbeats report no media.
        if (State != state) Log.Information(message);
        State = state;
        Current = null;
        return null;
    }

    /// <summary>
    /// Text for the displayed item, or null when it cannot be shown. Weather formats its
    /// temperature with 0.#, e.g. 23 gives "23°C, …" and 18.46 gives "18.5". Lottery joins the
    /// first game's numbers with spaces. Every other type needs its local file to exist at show
    /// time.
    /// </summary>
    private static string? Describe(LocalMediaItem item) => item.MediaType switch
    {
        MediaType.News => NewsCache.Load(PlaylistCache.ResolveTopic(item))?.Items.FirstOrDefault()?.Title,
        MediaType.Weather => JsonAppCache.Load<WeatherDto>(ConfigService.WeatherDir, PlaylistCache.ResolveTopic(item, "local", "weather:"))?.Current is { } w
            ? $"{w.Temperature:0.#}°C, {w.Description}"
            : null,
        MediaType.Lottery => JsonAppCache.Load<LotteryBoardDto>(ConfigService.LotteryDir, "br")?.Games.FirstOrDefault() is { } g
            ? $"{g.GameLabel}: {string.Join(" ", g.Numbers)}"
            : null,
        _ => File.Exists(item.LocalPath) ? item.FileName : null,
    };

    private async Task ShowTicketCallAsync()
    {
        var call = (await api.GetQueueBoardAsync())?.Current;
        // A failed board request or no current call does nothing and keeps _lastCall, so a call
        // equal to the last one is not logged again, even after a gap.
        if (call == null || call == _lastCall) return;
        _lastCall = call;
        Log.Information("Senha chamada: {Label} ({Room})", call.Label, call.RoomLabel);
    }

    /// <summary>
    /// Pre-order walk: each item, then its descendants depth-first.
    /// </summary>
    private static IEnumerable<LocalMediaItem> Flatten(IEnumerable<LocalMediaItem> items) =>
        items.SelectMany(i => Flatten(i.Children).Prepend(i));

    /// <summary>
    /// Free space of the drive holding DataRoot, sent with each heartbeat.
    /// </summary>
    private static long? FreeDiskBytes() => new DriveInfo(ConfigService.DataRoot).AvailableFreeSpace;
}
