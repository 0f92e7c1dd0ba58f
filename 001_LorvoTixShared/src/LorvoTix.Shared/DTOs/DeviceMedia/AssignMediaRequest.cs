namespace LorvoTix.Shared.DTOs.DeviceMedia;

/// <summary>
/// Зміст: Запит на призначення медіафайлу пристроям
/// </summary>
public record AssignMediaRequest(
    List<Guid> DeviceIds,
    List<Guid> MediaIds,
    DateTime? StartsAt = null,
    DateTime? EndsAt = null
);
