namespace LorvoTix.Shared.DTOs.DeviceMedia;

/// <summary>
/// Pedido para atribuir mídias aos dispositivos.
/// </summary>
public record AssignMediaRequest(
    List<Guid> DeviceIds,
    List<Guid> MediaIds,
    DateTime? StartsAt = null,
    DateTime? EndsAt = null
);
