using LorvoTix.Player.Models;
using LorvoTix.Shared.Enums;

namespace LorvoTix.Player.Services;

/// <summary>
/// Fila de exibição de uma tela, desacoplada do PlayerForm.
///
/// Uma tela tem N SLOTS: o conteúdo avulso que a escala colocou nela E os itens de
/// cada playlist dela — uma por slot, cada playlist mantendo a sua ordem (fixa, tocada
/// em rodízio).</summary>
sealed class ScreenQueue
{
    /// <summary>Slots da lista achatada: mídia avulsa OU playlist.</summary>
    private List<LocalMediaItem> _slots = [];
    /// <summary>Índice do slot em exibição.</summary>
    private int _slotIndex;
    /// <summary>Índice do FILHO dentro da playlist do slot atual; -1 quando a playlist
    /// ainda precisa entrar (o próximo <see cref="Advance"/> é o ponto de partida).</summary>
    private int _childIndex = -1;
    /// <summary>Ordem dos filhos da passada atual (aleatória) — vazio em rodízio e
    /// quando a playlist está em ordem (aí o índice do filho já é o da ordem).</summary>
    private List<int> _shuffleOrder = [];
    /// <summary>Posição de rodízio de cada playlist um-por-rodada — persistente ENTRE
    /// passadas do slot, que é justo o que faz um tocar depois do outro.</summary>
    private readonly Dictionary<Guid, int> _onePerRoundCursor = new();

    /// <summary>Estourar isto sem nada reproduzível é rede ruim ou conteúdo zero — a
    /// fila "ignora" o que falha. O piso cobre playlist de um item só com muitas falhas seguidas.</summary>
    public int SkipLimit => Math.Max(8, FlattenedCount * 2);

    /// <summary>Itens reproduzíveis da grade: 1 por slot simples + os de toda playlist.
    /// Base do limite contra grade que não toca nada.</summary>
    public int FlattenedCount
    {
        get
        {
            var count = 0;
            // An empty playlist still counts as 1. With one plain slot and a 5-child playlist the
            // count is 6, so SkipLimit is max(8, 12) = 12.
            foreach (var s in _slots)
                count += s.MediaType == MediaType.Playlist ? Math.Max(1, s.PlayableChildren().Count) : 1;
            return count;
        }
    }

    /// <summary>Grade vazia.</summary>
    public bool IsEmpty => _slots.Count == 0;

    public void Reset(List<LocalMediaItem> slots)
    {
        // Playlist que sumiu da grade leva o seu rodízio junto.
        var keep = slots.Where(s => s.MediaType == MediaType.Playlist).Select(s => s.MediaId).ToHashSet();
        // Cursors of playlists still in the grid are kept, so their rotation continues after a
        // reset.
        foreach (var id in _onePerRoundCursor.Keys.Where(k => !keep.Contains(k)).ToList()) _onePerRoundCursor.Remove(id);

        _slots = slots;
        _slotIndex = 0;
        LeavePlaylist(advanceSlot: false);
    }

    /// <summary>Item a exibir AGORA — o filho certo se o slot for playlist.</summary>
    public LocalMediaItem? CurrentPlayable
    {
        // Reading this can change state. On a playlist's first read in a pass it enters the
        // playlist and draws the shuffle order.
        get
        {
            if (_slots.Count == 0) return null;
            var slot = _slots[_slotIndex];
            if (slot.MediaType != MediaType.Playlist) return slot;

            var children = slot.PlayableChildren();
            if (children.Count == 0) return null;
            if (slot.PlaybackMode == PlaylistPlaybackMode.OnePerRound)
            {
                // The cursor only grows. The modulo maps it onto the current child count, for
                // example cursor 7 with 3 children gives index 1.
                var cursor = GetCursor(slot.MediaId) % children.Count;
                return children[cursor];
            }

            // O "aleatória" sorteia a ORDEM a cada passada, nunca o item (nunca-seguidos).
            EnsureInsidePlaylist(slot, children.Count);
            var pos = _shuffleOrder.Count > 0 ? _shuffleOrder[_childIndex] : _childIndex;
            // If the child count shrank after the order was drawn, an out-of-range position falls
            // back to the first child.
            return pos >= 0 && pos < children.Count ? children[pos] : children[0];
        }
    }

    public void Advance()
    {
        if (_slots.Count == 0) return;
        var slot = _slots[_slotIndex];
        if (slot.MediaType != MediaType.Playlist)
        {
            NextSlot();
            return;
        }

        var children = slot.PlayableChildren();
        if (children.Count == 0)
        {
            NextSlot();
            return;
        }

        if (slot.PlaybackMode == PlaylistPlaybackMode.OnePerRound)
        {
            // One-per-round moves its cursor and leaves the slot at once, so the next child plays
            // on the slot's next turn.
            _onePerRoundCursor[slot.MediaId] = GetCursor(slot.MediaId) + 1;
            NextSlot();                                        // 1 item por rodada do slot
            return;
        }

        EnsureInsidePlaylist(slot, children.Count);
        _childIndex++;
        // Leaving resets the child index to -1, so the next visit draws a fresh order.
        if (_childIndex >= children.Count) NextSlot();         // passada da playlist concluída
    }

    /// <summary>Entra na playlist deste slot NA PRIMEIRA VEZ de cada passada — é o que
    /// materializa a ordem aleatória, sorteada uma vez e respeitada até a playlist virar
    /// um slot de novo (a passada seguinte sorteia outra).</summary>
    private void EnsureInsidePlaylist(LocalMediaItem slot, int childCount)
    {
        if (_childIndex >= 0) return;
        _childIndex = 0;
        _shuffleOrder.Clear();
        if (slot.PlaybackMode == PlaylistPlaybackMode.Shuffle && childCount > 0)
            _shuffleOrder = Enumerable.Range(0, childCount).OrderBy(_ => Random.Shared.Next()).ToList();
    }

    private void NextSlot() => LeavePlaylist(advanceSlot: true);

    private void LeavePlaylist(bool advanceSlot)
    {
        _childIndex = -1;
        _shuffleOrder.Clear();
        if (!advanceSlot || _slots.Count == 0) return;
        // The index wraps to slot 0 after the last slot.
        _slotIndex = (_slotIndex + 1) % _slots.Count;
    }

    /// <summary>
    /// A playlist with no cursor yet starts at 0.
    /// </summary>
    private int GetCursor(Guid playlistId) => _onePerRoundCursor.GetValueOrDefault(playlistId);
}
