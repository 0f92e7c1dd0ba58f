using System.Runtime.CompilerServices;
using LorvoTix.Player.Services;
using Serilog;
using Serilog.Core;
using Serilog.Events;

// A pasta de dados do player é uma só por processo: os testes rodam um de cada vez.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorvoTix.Tests;

static class TestEnvironment
{
    /// <summary>
    /// A new folder per run, so parallel or leftover runs never collide.
    /// </summary>
    public static readonly string DataRoot = Path.Combine(Path.GetTempPath(), "lorvotix-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>O que o player registrou: a tela dele é uma linha de log por item.</summary>
    public static readonly List<string> Logged = [];

    [ModuleInitializer]
    internal static void Init()
    {
        // Antes de qualquer uso do ConfigService, que lê a variável uma vez para o device.json.
        Environment.SetEnvironmentVariable("LORVOTIX_DATA_DIR", DataRoot);
        // Every rendered message goes to Logged, which the tests read as the screen.
        Log.Logger = new LoggerConfiguration().WriteTo.Sink(new ListSink()).CreateLogger();
    }

    public static void Clear()
    {
        // Deletes the whole data folder, then recreates the player's subfolders.
        if (Directory.Exists(DataRoot)) Directory.Delete(DataRoot, true);
        ConfigService.EnsureDirectories();
        lock (Logged) Logged.Clear();
    }

    private sealed class ListSink : ILogEventSink
    {
        public void Emit(LogEvent logEvent)
        {
            // The player may log from several threads at once.
            lock (Logged) Logged.Add(logEvent.RenderMessage());
        }
    }
}
