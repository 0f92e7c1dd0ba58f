using System.IO;
using System.Linq;
using System.Text.Json;
using Serilog;
using LorvoTix.Shared.DTOs.News;

namespace LorvoTix.Player.Services;

/// <summary>
/// Cache de notícias no disco (%ProgramData%\LorvoTix\news) — espelha mídia e pasta do Wizard.
/// Persiste a última grade recebida do backend por tópico; usada como fallback determinístico
/// quando o backend ainda não tem grade ou falha (mantém "Notícias do dia" na tela).
/// </summary>
internal static class NewsCache
{
    /// <summary>
    /// Web defaults give camelCase names and case-insensitive reading.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true
    };

    public static string NewsDir => ConfigService.NewsDir;

    /// <summary>
    /// Write failures are logged, not thrown, so a disk error never stops a refresh.
    /// </summary>
    public static void Save(string topic, NewsFeedDto feed)
    {
        try
        {
            Directory.CreateDirectory(NewsDir);
            File.WriteAllText(FilePath(topic), JsonSerializer.Serialize(feed, JsonOptions));
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Falha ao gravar notícias {Topic}", topic);
        }
    }

    /// <summary>
    /// Returns null for no file, a read error or bad JSON alike.
    /// </summary>
    public static NewsFeedDto? Load(string topic)
    {
        try
        {
            var path = FilePath(topic);
            if (!File.Exists(path)) return null;
            return JsonSerializer.Deserialize<NewsFeedDto>(File.ReadAllText(path), JsonOptions);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Cache de notícias inválido ({Topic})", topic);
            return null;
        }
    }

    /// <summary>
    /// False when there is no cache or the feed has no items.
    /// </summary>
    public static bool HasItems(string topic) => (Load(topic)?.Items.Count ?? 0) > 0;

    private static string FilePath(string topic)
    {
        // A null topic becomes general. The name is lowercased and keeps only letters, digits, -
        // and _, so "Saúde/BR" → "saúdebr" and the file always lands directly in NewsDir. Topics
        // that differ only in case or dropped characters share one file.
        var safe = string.Concat((topic ?? "general").ToLowerInvariant()
            .Where(ch => char.IsLetterOrDigit(ch) || ch == '-' || ch == '_'));
        // A topic with nothing left after filtering, such as "!!", also maps to general.json.
        if (string.IsNullOrEmpty(safe)) safe = "general";
        return Path.Combine(NewsDir, safe + ".json");
    }
}
