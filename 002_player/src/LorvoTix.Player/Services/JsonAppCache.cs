/*
 * Stores and reads small objects as JSON files, one per sanitized key, in a directory the caller
 * chooses. Web defaults make property names camelCase and reads case-insensitive. Write and read
 * errors are logged and swallowed, so Load returns null for a missing or unreadable file.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using Serilog;

namespace LorvoTix.Player.Services;

internal static class JsonAppCache
{
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true
    };

    public static void Save<T>(string directory, string key, T data)
    {
        try
        {
            Directory.CreateDirectory(directory);
            File.WriteAllText(FilePath(directory, key), JsonSerializer.Serialize(data, JsonOptions));
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Falha ao gravar cache {Key} em {Dir}", key, directory);
        }
    }

    public static T? Load<T>(string directory, string key) where T : class
    {
        try
        {
            var path = FilePath(directory, key);
            if (!File.Exists(path)) return null;
            return JsonSerializer.Deserialize<T>(File.ReadAllText(path), JsonOptions);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Cache inválido {Key} em {Dir}", key, directory);
            return null;
        }
    }

    /// <summary>
    /// This only checks that the file exists; its content may still fail to load.
    /// </summary>
    public static bool Exists(string directory, string key) =>
        File.Exists(FilePath(directory, key));

    private static string FilePath(string directory, string key)
    {
        // Keys are lowercased and stripped to letters, digits, hyphen and underscore, so Rio de
        // Janeiro becomes riodejaneiro.json. Keys that differ only in removed characters share one
        // file, and a null or fully stripped key maps to default.json.
        var safe = string.Concat((key ?? "default").ToLowerInvariant()
            .Where(ch => char.IsLetterOrDigit(ch) || ch == '-' || ch == '_'));
        if (string.IsNullOrEmpty(safe)) safe = "default";
        return Path.Combine(directory, safe + ".json");
    }
}
