/*
 * Prepares directories before logging starts, then runs the player with the loaded configuration
 * until Ctrl+C, flushing logs on every exit path.
 */
using LorvoTix.Player.Services;
using Serilog;

ConfigService.EnsureDirectories();
Log.Logger = new LoggerConfiguration()
    .WriteTo.Console()
    .WriteTo.File(Path.Combine(ConfigService.LogDir, "player-.log"), rollingInterval: RollingInterval.Day)
    .CreateLogger();

var config = ConfigService.Load();
using var cts = new CancellationTokenSource();
// Setting Cancel keeps the process alive, so cancellation ends the run and the finally block still
// flushes logs.
Console.CancelKeyPress += (_, e) => { e.Cancel = true; cts.Cancel(); };

try
{
    await new PlayerRunner(config, new ApiClientService(config)).RunAsync(cts.Token);
}
catch (OperationCanceledException)
{
    Log.Information("Player encerrado");
}
finally
{
    Log.CloseAndFlush();
}
