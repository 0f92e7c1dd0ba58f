// Stand-in do backend LorvoTix: o servidor real não está neste repositório. Responde só as
// rotas que o player chama (e o claim do painel, que o pareamento precisa) a partir de uma
// pasta de conteúdo (--content), lida a cada requisição. O estado fica em memória.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using LorvoTix.Shared.DTOs.Devices;
using LorvoTix.Shared.DTOs.Pairing;
using LorvoTix.Shared.DTOs.Player;
using LorvoTix.Shared.Entities;
using LorvoTix.Shared.Enums;
using LorvoTix.Shared.Scheduling;

namespace LorvoTix.Backend;

public static class BackendApp
{
    private static readonly JsonSerializerOptions ContentJson = new(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter() },
    };

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();
        var content = Path.GetFullPath(app.Configuration["content"] ?? "content");
        var tenantId = Guid.NewGuid();
        var sessions = new ConcurrentDictionary<string, PairingSession>();
        var tokens = new ConcurrentDictionary<Guid, string>();
        app.Logger.LogInformation("Stand-in do backend LorvoTix servindo {Content}", content);

        T? Read<T>(string relative)
        {
            var path = Path.Combine(content, relative);
            return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), ContentJson) : default;
        }

        IResult Raw(string relative)
        {
            var path = Path.Combine(content, relative);
            return File.Exists(path) ? Results.File(path, "application/json") : Results.NotFound();
        }

        string? MediaFile(Guid id)
        {
            var dir = Path.Combine(content, "media");
            return Directory.Exists(dir) ? Directory.GetFiles(dir, $"{id}.*").FirstOrDefault() : null;
        }

        ManifestItemDto Fill(ManifestItemDto item)
        {
            item = item with { Children = item.Children?.Select(Fill).ToList() };
            if (MediaFile(item.MediaId) is not { } path) return item;
            return item with
            {
                SizeBytes = new FileInfo(path).Length,
                Checksum = Convert.ToHexStringLower(SHA256.HashData(File.ReadAllBytes(path))),
                DownloadUrl = $"api/player/media/{item.MediaId}/download",
            };
        }

        // A versão só depende dos ids em exibição: o heartbeat não precisa ler as mídias.
        int Version(ManifestResponse? file) => file == null ? 0 : MediaPlaybackWindow.ComputePlaylistVersion(file.Version,
            file.Items.Where(i => MediaPlaybackWindow.IsPlayableNow(i.StartsAt, i.EndsAt)).Select(i => i.MediaId));

        ManifestResponse Manifest()
        {
            var file = Read<ManifestResponse>("manifest.json");
            return new(Version(file), file?.Items.Select(Fill).ToList() ?? []);
        }

        app.MapPost("api/player/pairing-sessions", (CreatePairingSessionRequest req) =>
        {
            var session = new PairingSession
            {
                Id = Guid.NewGuid(),
                PairingCode = RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZ23456789", 6),
                MachineId = req.MachineId,
                PlayerVersion = req.PlayerVersion,
                ExpiresAt = DateTime.UtcNow.AddMinutes(10),
            };
            sessions[session.PairingCode] = session;
            app.Logger.LogInformation("Código de pareamento {Code} para a máquina {MachineId}", session.PairingCode, req.MachineId);
            return new PairingSessionResponse(session.PairingCode, session.ExpiresAt);
        });

        // Lado do painel: reivindica o código e cria o dispositivo.
        app.MapPost("api/devices/claim", (ClaimDeviceRequest req) =>
        {
            if (!sessions.TryGetValue(req.PairingCode, out var session)
                || session.Status != PairingSessionStatus.Pending || session.ExpiresAt <= DateTime.UtcNow)
                return Results.NotFound();

            session.DeviceId = Guid.NewGuid();
            session.TenantId = tenantId;
            session.ApprovedAt = DateTime.UtcNow;
            tokens[session.DeviceId.Value] = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            session.Status = PairingSessionStatus.Approved;
            app.Logger.LogInformation("Código {Code} reivindicado: dispositivo {DeviceId}", req.PairingCode, session.DeviceId);
            return Results.Ok(new { session.DeviceId });
        });

        app.MapGet("api/player/pairing-sessions/{code}/status", (string code) =>
        {
            if (!sessions.TryGetValue(code, out var session)) return Results.NotFound();
            if (session.ExpiresAt <= DateTime.UtcNow) return Results.Ok(new PairingStatusResponse(PairingSessionStatus.Expired));
            return Results.Ok(session.Status == PairingSessionStatus.Approved
                ? new PairingStatusResponse(session.Status, tokens[session.DeviceId!.Value], session.DeviceId, session.TenantId)
                : new PairingStatusResponse(session.Status));
        });

        var player = app.MapGroup("api/player").AddEndpointFilter(async (context, next) =>
        {
            var headers = context.HttpContext.Request.Headers;
            return Guid.TryParse(headers["X-Device-Id"], out var id) && tokens.TryGetValue(id, out var token)
                && token == headers["X-Device-Token"]
                ? await next(context)
                : Results.Unauthorized();
        });

        player.MapPost("heartbeat", (HeartbeatRequest req) =>
        {
            app.Logger.LogInformation("Heartbeat {DeviceId}: {State}, mídia {MediaId}, manifesto v{Version}",
                req.DeviceId, req.PlayerState, req.CurrentMediaId, req.LocalManifestVersion);
            var device = Read<UpdateDeviceRequest>("device.json") ?? new UpdateDeviceRequest("TV", null, null);
            return new HeartbeatResponse(DateTime.UtcNow, Version(Read<ManifestResponse>("manifest.json")), device.MuteAudio,
                device.DefaultImageDurationSeconds, device.PowerScheduleEnabled, device.PowerOnMinutes,
                device.PowerOffMinutes, device.PowerDays, device.PowerTimeZoneId);
        });

        player.MapGet("manifest", Manifest);
        player.MapGet("media/{id:guid}/download", (Guid id) =>
            MediaFile(id) is { } path ? Results.File(path, "application/octet-stream") : Results.NotFound());
        player.MapGet("news/{topic}", (string topic) => Raw($"news/{topic}.json"));
        player.MapGet("weather/{city}", (string city) => Raw($"weather/{city}.json"));
        player.MapGet("lottery", () => Raw("lottery.json"));
        player.MapGet("queue", () => Raw("queue.json"));

        player.MapPost("logs", (PlayerLogRequest req) =>
        {
            app.Logger.LogInformation("Log do player [{Level}] {Message} {Payload}", req.Level, req.Message, req.Payload);
            return Results.NoContent();
        });

        return app;
    }
}
