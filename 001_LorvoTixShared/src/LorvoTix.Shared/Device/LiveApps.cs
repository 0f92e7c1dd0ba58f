using LorvoTix.Shared.Enums;

namespace LorvoTix.Shared;

/// <summary>
/// Convenções dos apps ao vivo (notícia / clima / loteria). São os únicos
/// <see cref="MediaAsset"/> que não apontam para um arquivo publicado: <c>StoragePath</c>
/// guarda uma <b>fonte</b>, não um caminho. O prefixo mora em um lugar só.
/// </summary>
public static class LiveApps
{
    /// <summary>
    /// Stored StoragePath values begin with these strings. Renaming one sends existing rows to the
    /// fallback topic.
    /// </summary>
    public const string NewsPrefix = "app:news:";
    public const string WeatherPrefix = "app:weather:";
    public const string LotteryPrefix = "app:lottery:";

    /// <summary>Apps com fonte externa. Quando <see langword="true"/>, nada é enviado nem servido.</summary>
    public static bool IsLiveApp(this MediaType type)
        => type is MediaType.News or MediaType.Weather or MediaType.Lottery;

    /// <summary>
    /// Tipos sem arquivo próprio: apps ao vivo e playlist ficam fora de toda rota de upload.
    /// </summary>
    public static bool IsFileless(this MediaType type) => type.IsLiveApp() || type == MediaType.Playlist;

    /// <summary>
    /// Imagem e apps ao vivo são "fotograma único": o player prende o frame pelo tempo que
    /// o painel definir. Vídeo e áudio ignoram o campo e ficam no comprimento nativo.
    /// </summary>
    public static bool HasSlideDuration(this MediaType type)
        => type is MediaType.Image or MediaType.News or MediaType.Weather or MediaType.Lottery;

    /// <summary>O tópico da fonte ao vivo, guardado depois do prefixo em <c>StoragePath</c>.</summary>
    public static string? TopicFromStorage(MediaType type, string? storagePath) => type switch
    {
        MediaType.News => Prefixed(NewsPrefix, storagePath, "general"),
        MediaType.Weather => Prefixed(WeatherPrefix, storagePath, "local"),
        MediaType.Lottery => "br",
        _ => null,
    };

    /// <summary>
    /// The match ignores case. "app:news:sports" yields "sports". A null path, or one without the
    /// prefix, yields the fallback. A path equal to the prefix yields an empty topic, not the
    /// fallback.
    /// </summary>
    private static string Prefixed(string prefix, string? storagePath, string fallback)
    {
        var raw = storagePath ?? "";

        return raw.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
            ? raw[prefix.Length..]
            : fallback;
    }
}
