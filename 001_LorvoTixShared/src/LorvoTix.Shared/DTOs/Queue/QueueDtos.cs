/*
 * Carries the queue state shown on a TV board, and the requests that call the next ticket or
 * rename the room. FormatLabel pads numbers to three digits, so 7 with priority becomes "P007".
 */
namespace LorvoTix.Shared.DTOs.Queue;

// ─── TV Board ──────────────────────────────────────────────────────────────────

public record QueueBoardDto(
    string RoomLabel,
    int NextNormal,
    int NextPriority,
    QueueCallDto? Current,
    IReadOnlyList<QueueCallDto> Recent)
{
    /// <summary>
    /// One shared default: both counters start at 1, with no current call and an empty recent list.
    /// </summary>
    public static QueueBoardDto Empty { get; } = new("Consultório 1", 1, 1, null, Array.Empty<QueueCallDto>());

    /// <summary>"003" → normal; "P003" → priority.</summary>
    public static string FormatLabel(int number, bool priority)
        => priority ? $"P{number:000}" : number.ToString("000");
}

// ─── Requests ──────────────────────────────────────────────────────────────────

public record CallNextTicketRequest(bool Priority);
public record UpdateTicketRoomRequest(string RoomLabel);
