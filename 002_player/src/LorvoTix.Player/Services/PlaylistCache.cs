/*
 * Persists the playlist structure and its manifest version as indented JSON under the data root's
 * config folder, and reads it back at startup. Save rewrites the whole file each time. Load
 * prefers that JSON, dropping entries whose content is not available locally, and scans the media
 * folder only when the JSON yields no items at all. TryReadVersion reads just the version. Errors
 * are logged or swallowed and become an empty list or false, so startup never throws from here.
 */
using System.IO;
using System.Text.Json;
using LorvoTix.Player.Models;
using LorvoTix.Shared.Enums;

namespace LorvoTix.Player.Services;

/// <summary>
/// Cache local da estrutura da playlist, gravado a cada manifest recebido.
/// Lido primeiro na inicialização para o player abrir imediatamente com o
/// conteúdo da última sincronização — antes mesmo do servidor responder.
/// </summary>
static class PlaylistCache
{
    /// <summary>
    /// Case-insensitive matching lets the file be read back even if property casing differs from
    /// the record's.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true, PropertyNameCaseInsensitive = true };
    /// <summary>
    /// This record's property names are the JSON keys, so renaming them breaks reading existing
    /// cache files.
    /// </summary>
    private record CachedPlaylistDto(int ManifestVersion, List<LocalMediaItem> Items);

    private static string CachePath => Path.Combine(ConfigService.DataRoot, "config", "playlist-cache.json");

    public static void Save(int manifestVersion, List<LocalMediaItem> items)
    {
        try
        {
            // Creates the config folder so the first save on a new machine does not fail.
            Directory.CreateDirectory(Path.GetDirectoryName(CachePath)!);
            var dto = new CachedPlaylistDto(manifestVersion, items);
            File.WriteAllText(CachePath, JsonSerializer.Serialize(dto, JsonOptions));
            Serilog.Log.Information("Playlist em cache gravada: {Count} item(ns), v{Version}", items.Count, manifestVersion);
        }
        catch (Exception ex) { Serilog.Log.Warning(ex, "Falha ao gravar playlist em cache"); }
    }

    public static List<LocalMediaItem> Load()
    {
        var fromJson = LoadFromJson();
        // The folder scan runs only when the JSON has no items; if it has items but every one is
        // filtered out, the result is an empty list with no scan.
        if (fromJson.Count > 0)
            return fromJson.Select(FilterCachedItem).Where(item => item != null).Cast<LocalMediaItem>().ToList();

        return ScanMediaDir();
    }

    /// <summary>Versão do manifesto persistida — false quando não há cache.</summary>
    public static bool TryReadVersion(out int version)
    {
        // Set before any exit so every false path reports version 0.
        version = 0;
        try
        {
            if (!File.Exists(CachePath)) return false;
            var dto = JsonSerializer.Deserialize<CachedPlaylistDto>(File.ReadAllText(CachePath), JsonOptions);
            if (dto == null) return false;
            version = dto.ManifestVersion;
            return true;
        }
        catch { return false; }
    }

    private static List<LocalMediaItem> LoadFromJson()
    {
        try
        {
            if (!File.Exists(CachePath)) return [];
            var dto = JsonSerializer.Deserialize<CachedPlaylistDto>(File.ReadAllText(CachePath), JsonOptions);
            // A literal JSON null or a missing Items array both end up as an empty list.
            return dto?.Items ?? [];
        }
        catch (Exception ex)
        {
            Serilog.Log.Warning(ex, "playlist-cache.json inválido");
            return [];
        }
    }

    private static List<LocalMediaItem> ScanMediaDir()
    {
        try
        {
            var mediaDir = ConfigService.MediaDir;
            if (!Directory.Exists(mediaDir)) return [];

            var videoExts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { ".mp4", ".webm", ".mkv", ".avi", ".mov", ".m4v" };

            // The index comes from the order GetFiles returns, which the platform does not
            // guarantee, so the later OrderBy only keeps that order.
            return Directory.GetFiles(mediaDir)
                .Select((file, index) =>
                {
                    var ext   = Path.GetExtension(file);
                    var isVid = videoExts.Contains(ext);
                    var name  = Path.GetFileNameWithoutExtension(file);
                    // MediaId é o GUID no filename antes do primeiro "_"
                    var idPart = name.Split('_')[0];
                    // A name such as "promo_1.jpg" has no GUID prefix and gets a fresh random id
                    // on every scan, so its id changes between startups.
                    var id     = Guid.TryParse(idPart, out var g) ? g : Guid.NewGuid();

                    return new LocalMediaItem
                    {
                        MediaId       = id,
                        FileName      = Path.GetFileName(file),
                        LocalPath     = file,
                        MediaType     = isVid ? MediaType.Video : MediaType.Image,
                        Checksum      = "",
                        SizeBytes     = new FileInfo(file).Length,
                        DurationSeconds = isVid ? null : 15,
                        SortOrder     = index,
                        IsDownloaded  = true
                    };
                })
                .Where(i => i.SizeBytes > 0)
                .OrderBy(i => i.SortOrder)
                .ToList();
        }
        catch (Exception ex)
        {
            Serilog.Log.Warning(ex, "Falha ao varrer pasta de mídias");
            return [];
        }
    }

    /// <summary>
    /// Recursive: playlist children are filtered the same way, and the item's Children list is
    /// replaced in place.
    /// </summary>
    private static LocalMediaItem? FilterCachedItem(LocalMediaItem item)
    {
        if (item.MediaType == MediaType.Playlist)
        {
            var children = item.Children
                .Select(FilterCachedItem)
                .Where(child => child != null)
                .Cast<LocalMediaItem>()
                .ToList();
            // A playlist left with no usable children is removed entirely rather than kept empty.
            if (children.Count == 0) return null;
            item.Children = children;
            return item;
        }

        if (item.MediaType == MediaType.News)
        {
            var topic = ResolveTopic(item);
            return NewsCache.HasItems(topic) ? item : null;
        }

        if (item.MediaType == MediaType.Weather)
        {
            // Weather uses the "weather:" prefix and falls back to "local" as the city key.
            var city = ResolveTopic(item, "local", "weather:");
            return JsonAppCache.Load<LorvoTix.Shared.DTOs.Weather.WeatherDto>(ConfigService.WeatherDir, city) != null ? item : null;
        }

        if (item.MediaType == MediaType.Lottery)
        {
            // The lottery check always reads the "br" board, whatever the item holds.
            var board = JsonAppCache.Load<LorvoTix.Shared.DTOs.Lottery.LotteryBoardDto>(ConfigService.LotteryDir, "br");
            return board?.Games.Count > 0 ? item : null;
        }

        // Plain media stays only if its file exists and is not empty.
        return File.Exists(item.LocalPath) && new FileInfo(item.LocalPath).Length > 0 ? item : null;
    }

    internal static string ResolveTopic(LocalMediaItem item, string fallback = "general", string prefix = "news:")
    {
        if (!string.IsNullOrWhiteSpace(item.AppTopic)) return item.AppTopic.Trim();
        // For example, with a blank AppTopic, a LocalPath of "news:sports" gives "sports", while a
        // path without the prefix gives "general". Only AppTopic is trimmed.
        return item.LocalPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? item.LocalPath[prefix.Length..] : fallback;
    }
}
