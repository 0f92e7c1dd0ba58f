namespace LorvoTix.Shared.Scheduling;

/// <summary>
/// Janela de reprodução de uma mídia em um dispositivo.
///
/// Os limites são gravados e, por convenção da aplicação, interpretados em UTC. O
/// PostgreSQL rejeita <see cref="DateTime"/> com <see cref="DateTimeKind.Unspecified"/>, e
/// comparar em DateTime local faria a mídia entrar e sair da grade em horários diferentes
/// conforme o fuso de quem compara.
/// </summary>
public static class MediaPlaybackWindow
{
    /// <summary>
    /// Reproduzível se o instante já chegou em <paramref name="startsAt"/> e ainda não
    /// chegou em <paramref name="endsAt"/>: início incluso, fim excluído.
    /// </summary>
    /// <param name="utcNow">Injetável para o teste não depender do relógio.</param>
    public static bool IsPlayableNow(DateTime? startsAt, DateTime? endsAt, DateTime? utcNow = null)
    {
        var now = AsUtc(utcNow ?? DateTime.UtcNow);

        if (startsAt is DateTime start && now < AsUtc(start))
        {
            return false;
        }

        // A null end means the window never closes.
        return endsAt is not DateTime end || now < AsUtc(end);
    }

    /// <summary>
    /// Devolve a mensagem de erro quando o fim não vem depois do início; <c>null</c> quando
    /// a janela é válida.
    /// </summary>
    public static string? Validate(DateTime? startsAt, DateTime? endsAt)
    {
        // A check is made only when both bounds are set. Equal bounds are rejected because
        // start-inclusive and end-exclusive would leave no playable instant.
        if (startsAt is DateTime start && endsAt is DateTime end
            && AsUtc(end) <= AsUtc(start))
        {
            return "A data final precisa ser depois da data inicial.";
        }

        return null;
    }

    /// <summary>
    /// Unspecified values keep their clock reading and are relabelled UTC, not shifted.
    /// </summary>
    public static DateTime AsUtc(DateTime value) => value.Kind switch
    {
        DateTimeKind.Utc => value,
        DateTimeKind.Local => value.ToUniversalTime(),

        // Kind.Unspecified é tratado como UTC, que é o contrato da coluna.
        _ => DateTime.SpecifyKind(value, DateTimeKind.Utc),
    };

    public static DateTime? AsUtc(DateTime? value) => value is DateTime v ? AsUtc(v) : null;

    /// <summary>
    /// FNV-1a sobre os IDs, ordenados, para que o mesmo conjunto dê sempre o mesmo número.
    /// O resultado vai para <c>PlaylistVersion</c> e o player compara esse número para
    /// decidir se pede o manifesto de novo.
    /// </summary>
    public static int ComputePlaylistVersion(
        int baseVersion,
        IEnumerable<Guid> playableMediaIds)
    {
        // The literal exceeds int.MaxValue, so hash is uint and the unchecked multiply wraps
        // modulo 2^32.
        var hash = 2166136261;

        // Sorting makes the result independent of input order. Duplicate IDs are not removed, so a
        // repeated ID changes the hash. An empty list still gives a fixed rev.
        foreach (var id in playableMediaIds.OrderBy(x => x))
        {
            foreach (var b in id.ToByteArray())
            {
                hash = unchecked((hash ^ b) * 16777619u);
            }
        }

        // 5 dígitos para a revisão da playlist garante que ela nunca rola para o dígito de
        // `PlaylistVersion`.
        var rev = (int)(hash % 100000);

        // baseVersion 3 with rev 4567 gives 304567. The clamp keeps the maximum, 20000 * 100000 +
        // 99999, under int.MaxValue. Negative bases become 0.
        return Math.Clamp(baseVersion, 0, 20000) * 100000 + rev;
    }
}
