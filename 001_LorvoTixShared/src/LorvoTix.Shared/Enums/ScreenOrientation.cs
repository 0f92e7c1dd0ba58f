namespace LorvoTix.Shared.Enums;

/// <summary>
/// Orientação física da tela de um painel.
/// </summary>
public enum ScreenOrientation
{
    /// <summary>
    /// Label and Hint map every value other than Portrait to the landscape text.
    /// </summary>
    Landscape = 0,
    Portrait = 1,
}

/// <summary>
/// Rótulos, hints e heurísticas de orientação reunidos aqui para que o painel e o player
/// não divirjam.
/// </summary>
public static class ScreenOrientationInfo
{
    /// <summary>
    /// Rótulo curto, para chips e seletores. Use <see cref="Hint(ScreenOrientation)"/>
    /// para a linha de detalhe.
    /// </summary>
    public static string Label(ScreenOrientation orientation)
        => orientation switch
        {
            ScreenOrientation.Portrait => "Vertical",
            _ => "Horizontal",
        };

    /// <summary>
    /// Hint com a proporção da orientação.
    /// </summary>
    public static string Hint(ScreenOrientation orientation)
        => orientation switch
        {
            ScreenOrientation.Portrait => "9:16 — tela em pé",
            _ => "16:9 — tela deitada",
        };

    /// <summary>
    /// Orientação a partir das dimensões. Tamanho inválido ou proporção quase quadrada
    /// (entre 0.92 e 1.08) não decide e devolve <c>null</c>.
    /// </summary>
    public static ScreenOrientation? FromSize(int width, int height)
    {
        // Rejecting zero also keeps the division below from yielding infinity or NaN.
        if (width <= 0 || height <= 0)
        {
            return null;
        }

        double ratio = (double)width / height;
        // 1080x1080 gives 1.0, so null. 1920x1080 gives 1.78, so Landscape. 1080x1920 gives 0.56,
        // so Portrait.
        if (ratio is >= 0.92 and <= 1.08)
        {
            return null;
        }

        return height > width ? ScreenOrientation.Portrait : ScreenOrientation.Landscape;
    }

    /// <summary>
    /// Consenso sobre uma lista de valores: um valor distinto vence; ausência ou divergência
    /// devolve <c>null</c>.
    /// </summary>
    public static ScreenOrientation? Unify(IEnumerable<ScreenOrientation?> values)
    {
        // Nulls are dropped first. [Portrait, null, Portrait] gives Portrait, [Portrait,
        // Landscape] gives null, and an empty list gives null.
        var distinct = values
            .Where(v => v.HasValue)
            .Select(v => v!.Value)
            .Distinct()
            .ToList();

        return distinct.Count == 1 ? distinct[0] : null;
    }
}
