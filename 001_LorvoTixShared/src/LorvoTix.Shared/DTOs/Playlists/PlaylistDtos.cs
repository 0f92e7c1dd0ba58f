namespace LorvoTix.Shared.DTOs.Playlists;

using LorvoTix.Shared.Enums;

// ─── Lista ────────────────────────────────────────────────────────────────────

/// <summary>Resumo de uma playlist para a listagem (LEAN — sem itens).</summary>
public record PlaylistListItemDto(
    Guid Id,
    Guid MediaAssetId,
    string Name,
    PlaylistPlaybackMode PlaybackMode,
    int ItemCount,
    DateTime UpdatedAt,
    ScreenOrientation? Orientation = null);

// ─── Detalhe ──────────────────────────────────────────────────────────────────

/// <summary>Detalhe de playlist com itens ordenados.</summary>
public record PlaylistDetailDto(
    Guid Id,
    Guid MediaAssetId,
    string Name,
    PlaylistPlaybackMode PlaybackMode,
    int ItemCount,
    DateTime UpdatedAt,
    List<PlaylistItemDto> Items);

/// <summary>Item de uma playlist: referência a um MediaAsset com metadados e ordenação.</summary>
public record PlaylistItemDto(
    Guid MediaAssetId,
    string OriginalFileName,
    MediaType MediaType,
    long SizeBytes,
    int SortOrder);
