namespace LorvoTix.Shared.DTOs.DeviceMedia;

/// <summary>
/// Pedido para retirar mídias dos dispositivos.
/// </summary>
public record RemoveMediaRequest(
    List<Guid> DeviceIds,
    List<Guid> MediaIds
);
