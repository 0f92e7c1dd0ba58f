namespace LorvoTix.Shared.DTOs.DeviceMedia;

/// <summary>
/// Pedido para mudar a ordem das mídias de um dispositivo.
/// </summary>
public record ReorderDeviceMediaRequest(
    Guid DeviceId,
    List<Guid> OrderedAssignmentIds
);
