/*
 * Decides where the player keeps its data on disk and stores its device configuration as indented
 * JSON. DataRoot uses the LORVOTIX_DATA_DIR override, else the Windows common application data
 * folder, else a hidden folder in the user profile. Every other path is derived from it. Load
 * never throws and falls back to a default PlayerConfig, Save creates the folder tree first, and
 * GetMachineId derives the short hardware-based key sent when pairing.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using LorvoTix.Player.Models;

namespace LorvoTix.Player.Services;

public class ConfigService
{
    /// <summary>
    /// Unlike the other paths, this one is computed once, when the class is first used. A later
    /// change to LORVOTIX_DATA_DIR therefore moves media and logs but not device.json.
    /// </summary>
    private static readonly string ConfigPath = Path.Combine(ConfigDir, "device.json");

    /// <summary>Raiz unica de dados do LorvoTix: %ProgramData%\LorvoTix no Windows.</summary>
    public static string DataRoot
    {
        get
        {
            var root = Environment.GetEnvironmentVariable("LORVOTIX_DATA_DIR");
            if (!string.IsNullOrWhiteSpace(root))
                return root;
            if (OperatingSystem.IsWindows())
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LorvoTix");

            // Fallback não-Windows
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".lorvotix");
        }
    }

    private static string ConfigDir => Path.Combine(DataRoot, "config");
    public static string MediaDir => Path.Combine(DataRoot, "media");
    public static string NewsDir => Path.Combine(DataRoot, "news");
    public static string WeatherDir => Path.Combine(DataRoot, "weather");
    public static string LotteryDir => Path.Combine(DataRoot, "lottery");
    public static string TempDir => Path.Combine(DataRoot, "temp");
    public static string LogDir => Path.Combine(DataRoot, "logs");
    public static string DbPath => Path.Combine(DataRoot, "db", "player.db");

    public static void EnsureDirectories()
    {
        Directory.CreateDirectory(ConfigDir);
        Directory.CreateDirectory(MediaDir);
        Directory.CreateDirectory(NewsDir);
        Directory.CreateDirectory(WeatherDir);
        Directory.CreateDirectory(LotteryDir);
        Directory.CreateDirectory(TempDir);
        Directory.CreateDirectory(LogDir);
        // DbPath names a file, so its parent db folder is created instead.
        Directory.CreateDirectory(Path.GetDirectoryName(DbPath)!);
    }

    public static PlayerConfig Load()
    {
        // A missing, unreadable or malformed file, or a JSON null, all give a fresh default
        // config. An unpaired device and a corrupt config therefore look the same to callers.
        if (!File.Exists(ConfigPath)) return new PlayerConfig();
        try
        {
            var json = File.ReadAllText(ConfigPath);
            return JsonSerializer.Deserialize<PlayerConfig>(json) ?? new PlayerConfig();
        }
        catch { return new PlayerConfig(); }
    }

    public static void Save(PlayerConfig config)
    {
        EnsureDirectories();
        var opts = new JsonSerializerOptions { WriteIndented = true };
        var json = JsonSerializer.Serialize(config, opts);
        File.WriteAllText(ConfigPath, json);
    }

    /// <summary>
    /// Gera um ID único e estável para este computador (chave de pairing).
    /// Combinando MachineName + COMPUTERNAME + MAC address da primeira interface ativa.
    /// </summary>
    public static string GetMachineId()
    {
        // Only the first interface that is up contributes its MAC; with none, FirstOrDefault
        // yields null and the string ends in an empty part. Interface order decides which MAC is
        // used, so the id changes if that order or the set of active interfaces changes.
        var raw = Environment.MachineName + "_"
            + (Environment.GetEnvironmentVariable("COMPUTERNAME") ?? "")
            + "_" + System.Net.NetworkInformation.NetworkInterface
                        .GetAllNetworkInterfaces()
                        .Where(n => n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                        .Select(n => n.GetPhysicalAddress().ToString())
                        .FirstOrDefault();

        using var sha = SHA256.Create();
        var bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(raw));
        // SHA-256 gives 32 bytes, which is 64 upper-case hex characters; only the first 16 are
        // kept.
        return Convert.ToHexString(bytes)[..16];
    }
}
