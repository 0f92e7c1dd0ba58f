/*
 * Starts the backend from BackendApp.Build on a loopback port the OS picks, with its own content
 * folder, and copies each body posted to /api/player/logs into PlayerLogs. InitializeAsync reads
 * Url from the started app before pairing, because PairAsync builds the player config from it.
 */
using System.Collections.Concurrent;
using System.Net.Http.Json;
using LorvoTix.Backend;
using LorvoTix.Player.Models;
using LorvoTix.Player.Services;
using LorvoTix.Shared.DTOs.Devices;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace LorvoTix.Tests;

/// <summary>O stand-in do backend numa porta livre de loopback, com uma pasta de conteúdo do teste.</summary>
public sealed class StandInFixture : IAsyncLifetime
{
    private WebApplication _app = null!;

    public string Content { get; } = TestEnvironment.DataRoot + "-content";
    public string Url { get; private set; } = "";
    /// <summary>Corpos dos POST api/player/logs que o player enviou.</summary>
    public ConcurrentQueue<string> PlayerLogs { get; } = new();
    /// <summary>Configuração de um player já pareado com este stand-in.</summary>
    public PlayerConfig Config { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        Directory.CreateDirectory(Content);
        _app = BackendApp.Build(["--urls", "http://127.0.0.1:0", "--content", Content]);
        _app.Use(async (context, next) =>
        {
            if (context.Request.Path == "/api/player/logs")
            {
                // Buffering and rewinding the body lets the copy be taken here while the backend
                // endpoint still reads it from the start.
                context.Request.EnableBuffering();
                PlayerLogs.Enqueue(await new StreamReader(context.Request.Body).ReadToEndAsync());
                context.Request.Body.Position = 0;
            }
            await next();
        });
        await _app.StartAsync();
        Url = _app.Urls.First();
        Config = await PairAsync();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();

    /// <summary>Pareia um player novo pelo PlayerRunner, reivindicando o código como o painel faz.</summary>
    public async Task<PlayerConfig> PairAsync()
    {
        var config = new PlayerConfig { ApiBaseUrl = Url };
        var runner = new PlayerRunner(config, new ApiClientService(config));
        var pairing = runner.PairAsync(CancellationToken.None);
        // The pairing task runs unawaited while the code is polled every 50 ms, for at most 100
        // tries. The code is claimed, and only then is pairing awaited, for up to 20 seconds.
        for (var i = 0; runner.PairingCode == null && i < 100; i++) await Task.Delay(50);
        await ClaimAsync(runner.PairingCode!);
        await pairing.WaitAsync(TimeSpan.FromSeconds(20));
        return config;
    }

    public async Task ClaimAsync(string code)
    {
        using var http = new HttpClient { BaseAddress = new Uri(Url) };
        (await http.PostAsJsonAsync("api/devices/claim", new ClaimDeviceRequest(code))).EnsureSuccessStatusCode();
    }

    public void ClearContent()
    {
        // Directory.Delete throws if Content is missing, which InitializeAsync prevents. The
        // folder comes back with only an empty media subfolder, and the captured logs are dropped.
        Directory.Delete(Content, true);
        Directory.CreateDirectory(Path.Combine(Content, "media"));
        PlayerLogs.Clear();
    }

    public void Write(string relative, string text)
    {
        // Parent folders of the relative path are created first, and an existing file is
        // overwritten.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Content, relative))!);
        File.WriteAllText(Path.Combine(Content, relative), text);
    }
}
