namespace LorvoTix.Shared.DTOs.DeviceMedia;

/// <summary>
/// Зміст: Запит на видалення призначення медіафайлу з пристроїв
/// </summary>
public record RemoveMediaRequest(
    List<Guid> DeviceIds,
    List<Guid> MediaIds
);
