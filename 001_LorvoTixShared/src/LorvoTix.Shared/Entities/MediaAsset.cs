namespace LorvoTix.Shared.Entities;

/// <summary>
/// StoragePath defaults to empty, never null.
/// </summary>
public class MediaAsset
{
    public Guid Id { get; set; }

    /// <summary>Caminho do arquivo publicado; nos apps ao vivo, a fonte (ver <see cref="LiveApps"/>).</summary>
    public string StoragePath { get; set; } = string.Empty;
}
