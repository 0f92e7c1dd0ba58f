/*
 * Ticket-calling state per tenant: TicketQueue holds a room label and the next normal and priority
 * numbers, each starting at 1, and TicketCall records one call with its UTC time.
 */
namespace LorvoTix.Shared.Entities;

public class TicketQueue
{
    public Guid Id { get; set; }
    public Guid TenantId { get; set; }
    public string RoomLabel { get; set; } = "Consultório 1";
    public int NextNormal { get; set; } = 1;
    public int NextPriority { get; set; } = 1;
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
}

public class TicketCall
{
    public Guid Id { get; set; }
    public Guid TenantId { get; set; }
    public int Number { get; set; }
    public bool IsPriority { get; set; }
    public string RoomLabel { get; set; } = string.Empty;
    public DateTime CalledAt { get; set; } = DateTime.UtcNow;
    /// <summary>
    /// Null when no user is recorded for the call.
    /// </summary>
    public Guid? CalledByUserId { get; set; }
}
