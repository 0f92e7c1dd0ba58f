/*
 * Wraps the player's HTTP calls to the backend over one long-lived HttpClient. Pairing calls run
 * before the device has credentials; the heartbeat, manifest, news, weather, lottery, queue, media
 * download and log calls come after. Each call after pairing first checks that a device id is
 * configured. It then rewrites the shared device headers from the current config before sending,
 * so changes to the config object's id or token apply on the next call. Failures become null,
 * false or silence and are logged, so callers must treat a null result as "try again later" rather
 * than expect an exception.
 */
using System.Net.Http.Json;
using System.IO;
using Serilog;
using LorvoTix.Player.Models;
using LorvoTix.Shared.DTOs.Media;
using LorvoTix.Shared.DTOs.Pairing;
using LorvoTix.Shared.DTOs.News;
using LorvoTix.Shared.DTOs.Player;
using LorvoTix.Shared.DTOs.Queue;
using LorvoTix.Shared.DTOs.Weather;
using LorvoTix.Shared.DTOs.Lottery;
using LorvoTix.Shared.Enums;

namespace LorvoTix.Player.Services;

public class ApiClientService
{
    /// <summary>
    /// One client serves the whole lifetime of the service. SetDeviceHeaders changes its default
    /// headers on each call, so concurrent requests share whatever values were set last.
    /// </summary>
    private readonly HttpClient _http;
    private readonly PlayerConfig _config;

    public ApiClientService(PlayerConfig config)
    {
        _config = config;
        _http = new HttpClient
        {
            BaseAddress = new Uri(config.ApiBaseUrl.TrimEnd('/') + "/"),
            Timeout = TimeSpan.FromSeconds(30)
        };
    }

    private void SetDeviceHeaders()
    {
        // Removing each header first keeps a single value per header. It also drops a header whose
        // id or token has since become empty.
        _http.DefaultRequestHeaders.Remove("X-Device-Id");
        _http.DefaultRequestHeaders.Remove("X-Device-Token");
        if (!string.IsNullOrEmpty(_config.DeviceId))
            _http.DefaultRequestHeaders.Add("X-Device-Id", _config.DeviceId);
        if (!string.IsNullOrEmpty(_config.DeviceToken))
            _http.DefaultRequestHeaders.Add("X-Device-Token", _config.DeviceToken);
    }

    public async Task<PairingSessionResponse?> CreatePairingSessionAsync()
    {
        try
        {
            // Pairing sends only the hashed machine id and the version, and SetDeviceHeaders is
            // not called here.
            var machineId = ConfigService.GetMachineId();
            var req = new CreatePairingSessionRequest(machineId, _config.PlayerVersion);
            var res = await _http.PostAsJsonAsync("api/player/pairing-sessions", req);
            // A non-success status yields null just like a network error, so callers cannot tell
            // the two apart.
            if (!res.IsSuccessStatusCode) return null;
            return await res.Content.ReadFromJsonAsync<PairingSessionResponse>();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Erro ao criar sessão de pareamento");
            return null;
        }
    }

    public async Task<PairingStatusResponse?> GetPairingStatusAsync(string pairingCode)
    {
        try
        {
            // GetFromJsonAsync throws on a non-success status, and the catch turns that into null.
            return await _http.GetFromJsonAsync<PairingStatusResponse>(
                $"api/player/pairing-sessions/{pairingCode}/status");
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Erro ao verificar status do pareamento");
            return null;
        }
    }

    public async Task<HeartbeatResponse?> SendHeartbeatAsync(
        PlayerState state, Guid? currentMediaId, int manifestVersion, long? freeDiskBytes)
    {
        // Without a device id nothing is sent and null is returned, so heartbeats do nothing until
        // an id is configured.
        if (string.IsNullOrEmpty(_config.DeviceId)) return null;
        try
        {
            SetDeviceHeaders();
            // Guid.Parse throws if the stored id is not a GUID. The catch logs that as a failed
            // heartbeat and returns null.
            var req = new HeartbeatRequest(
                Guid.Parse(_config.DeviceId), _config.PlayerVersion,
                state, currentMediaId, manifestVersion, freeDiskBytes);
            var res = await _http.PostAsJsonAsync("api/player/heartbeat", req);
            if (!res.IsSuccessStatusCode) return null;
            return await res.Content.ReadFromJsonAsync<HeartbeatResponse>();
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Heartbeat falhou — sem conexão");
            return null;
        }
    }

    public async Task<ManifestResponse?> GetManifestAsync()
    {
        if (string.IsNullOrEmpty(_config.DeviceId)) return null;
        try
        {
            SetDeviceHeaders();
            return await _http.GetFromJsonAsync<ManifestResponse>("api/player/manifest");
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Falha ao obter manifesto");
            return null;
        }
    }

    public async Task<NewsFeedDto?> GetNewsAsync(string? topic)
    {
        if (string.IsNullOrEmpty(_config.DeviceId)) return null;
        try
        {
            SetDeviceHeaders();
            // A blank topic falls back to general. The value is trimmed and escaped, so rio de
            // janeiro becomes rio%20de%20janeiro in the path.
            var t = string.IsNullOrWhiteSpace(topic) ? "general" : topic.Trim();
            return await _http.GetFromJsonAsync<NewsFeedDto>(
                $"api/player/news/{Uri.EscapeDataString(t)}");
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Falha ao obter notícias ({Topic})", topic);
            return null;
        }
    }

    public async Task<WeatherDto?> GetWeatherAsync(string? city)
    {
        if (string.IsNullOrEmpty(_config.DeviceId)) return null;
        try
        {
            SetDeviceHeaders();
            // This follows the same pattern as the news call, with local as the default city.
            var c = string.IsNullOrWhiteSpace(city) ? "local" : city.Trim();
            return await _http.GetFromJsonAsync<WeatherDto>(
                $"api/player/weather/{Uri.EscapeDataString(c)}");
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Falha ao obter clima ({City})", city);
            return null;
        }
    }

    public async Task<LotteryBoardDto?> GetLotteryAsync()
    {
        if (string.IsNullOrEmpty(_config.DeviceId)) return null;
        try
        {
            SetDeviceHeaders();
            return await _http.GetFromJsonAsync<LotteryBoardDto>("api/player/lottery");
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Falha ao obter loterias");
            return null;
        }
    }

    /// <summary>Fila de senhas ao vivo (backend).</summary>
    public async Task<QueueBoardDto?> GetQueueBoardAsync()
    {
        if (string.IsNullOrEmpty(_config.DeviceId)) return null;
        try
        {
            SetDeviceHeaders();
            // The 2-second cap is shorter than the client's 30-second timeout, so a slow queue
            // endpoint cannot stall the caller's cycle. Timeouts and errors are logged only at
            // debug level.
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2));
            return await _http.GetFromJsonAsync<QueueBoardDto>("api/player/queue", cts.Token);
        }
        catch (Exception ex)
        {
            Log.Debug(ex, "Fila de senhas indisponível neste ciclo");
            return null;
        }
    }

    public async Task<bool> DownloadMediaAsync(Guid mediaId, string destinationPath)
    {
        if (string.IsNullOrEmpty(_config.DeviceId)) return false;
        var tempPath = destinationPath + ".tmp";
        try
        {
            SetDeviceHeaders();
            // ResponseHeadersRead returns as soon as the headers arrive, so the body is streamed
            // to disk instead of being buffered in memory.
            using var response = await _http.GetAsync(
                $"api/player/media/{mediaId}/download",
                HttpCompletionOption.ResponseHeadersRead);
            if (!response.IsSuccessStatusCode) return false;

            await using var stream = await response.Content.ReadAsStreamAsync();
            // Writing to a .tmp sibling means destinationPath only ever holds a completely copied
            // file.
            await using var fileStream = File.Create(tempPath);
            await stream.CopyToAsync(fileStream);
            // Closing before the move releases the file handle; on Windows File.Move fails while
            // the file is still open.
            fileStream.Close();

            // File.Move without overwrite throws if the target exists, so the old file is deleted
            // first.
            if (File.Exists(destinationPath)) File.Delete(destinationPath);
            File.Move(tempPath, destinationPath);
            return true;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Erro ao baixar mídia {MediaId}", mediaId);
            // A failed or partial download leaves no .tmp file behind.
            if (File.Exists(tempPath)) File.Delete(tempPath);
            return false;
        }
    }

    public async Task SendLogAsync(string level, string message, object? payload = null)
    {
        if (string.IsNullOrEmpty(_config.DeviceId)) return;
        try
        {
            SetDeviceHeaders();
            var req = new PlayerLogRequest(level, message, payload);
            // The response status is not checked and any exception is swallowed, so log upload
            // never affects the caller.
            await _http.PostAsJsonAsync("api/player/logs", req);
        }
        catch { /* fire-and-forget */ }
    }
}
