namespace LorvoTix.Shared.Scheduling;

/// <summary>
/// Regra e validação da janela de energia de uma TV.
/// </summary>
public static class PowerSchedule
{
    /// <summary>Fuso de referência quando a unidade não informa outro.</summary>
    public const string DefaultTimeZoneId = "America/Sao_Paulo";

    /// <summary>seg–sáb, que é o uso normal de um painel de sala de espera. Domingo fica livre.</summary>
    public const int MondayThroughSaturday = 0b0111_1110;

    /// <summary>
    /// Aceita "08:00" e "08:00:00" — os dois formatos aparecem nas queries e nos formulários.
    /// </summary>
    public static bool TryParseClock(string? text, out int minutes)
    {
        minutes = 0;

        var parts = text?.Trim().Split(':');

        // Only the first two parts are parsed, so any third part, such as seconds, is accepted
        // unread. "8:5" gives 485.
        if (parts is not { Length: >= 2 })
        {
            return false;
        }

        if (!int.TryParse(parts[0], out var h) || !int.TryParse(parts[1], out var m))
        {
            return false;
        }

        if (h is < 0 or > 23 || m is < 0 or > 59)
        {
            return false;
        }

        // The result always falls in 0..1439.
        minutes = h * 60 + m;
        return true;
    }

    /// <summary>
    /// Null gives "". 485 gives "08:05". Values are not wrapped, so 1500 gives "25:00".
    /// </summary>
    public static string FormatClock(int? minutes)
        => minutes is not int v ? "" : $"{v / 60:00}:{v % 60:00}";

    /// <summary>
    /// Indica se a TV deve estar desligada agora. Em 08:00 a TV já liga, em 18:00 já
    /// desliga; "alvorada igual ao crepúsculo" é tratada como sem escala (ligada).
    ///
    /// <paramref name="daysMask"/> traz os dias em operação (bit 0 = domingo); fora deles a
    /// TV fica desligada o dia inteiro.
    /// </summary>
    public static bool IsClosed(
        DateTime utcNow,
        bool enabled,
        int? powerOnMinutes,
        int? powerOffMinutes,
        int daysMask,
        string? timeZoneId)
    {
        if (!enabled || powerOnMinutes is null || powerOffMinutes is null)
        {
            return false;
        }

        // Equal times mean no schedule, so the TV stays on all day.
        if (powerOnMinutes == powerOffMinutes)
        {
            return false;
        }

        var zone = ResolveTimeZone(timeZoneId);
        // SpecifyKind lets ConvertTimeFromUtc accept any Kind. A Local value is relabelled, not
        // shifted.
        var local = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utcNow, DateTimeKind.Utc), zone);

        // The day is taken from the local calendar date. An overnight window past midnight is
        // therefore judged by the next day's bit.
        var dayBit = 1 << (int)local.DayOfWeek; // bit 0 = domingo … bit 6 = sábado

        // An unselected day is closed even inside the power hours.
        if ((daysMask & dayBit) == 0)
        {
            return true;
        }

        var minutes = local.Hour * 60 + local.Minute;

        // With on 480 and off 1080, 07:59 is closed, 08:00 is open and 18:00 is closed. With on
        // 1200 and off 360, 06:00 to 19:59 is closed.
        if (powerOnMinutes < powerOffMinutes)
        {
            return minutes < powerOnMinutes || minutes >= powerOffMinutes;
        }

        // powerOff < powerOn atravessa a meia-noite (20:00 → 06:00).
        return minutes >= powerOffMinutes && minutes < powerOnMinutes;
    }

    /// <summary>
    /// Id vazio ou inválido cai em <see cref="DefaultTimeZoneId"/>.
    /// </summary>
    public static TimeZoneInfo ResolveTimeZone(string? timeZoneId)
    {
        // Null or whitespace falls back to the default. Other ids are trimmed before lookup.
        var id = string.IsNullOrWhiteSpace(timeZoneId) ? DefaultTimeZoneId : timeZoneId.Trim();

        try
        {
            return TimeZoneInfo.FindSystemTimeZoneById(id);
        }
        catch (TimeZoneNotFoundException)
        {
            return TimeZoneInfo.FindSystemTimeZoneById(DefaultTimeZoneId);
        }
        catch (InvalidTimeZoneException)
        {
            return TimeZoneInfo.FindSystemTimeZoneById(DefaultTimeZoneId);
        }
    }
}
