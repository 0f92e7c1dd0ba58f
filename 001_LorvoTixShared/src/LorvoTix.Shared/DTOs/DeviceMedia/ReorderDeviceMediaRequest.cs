namespace LorvoTix.Shared.DTOs.DeviceMedia;

/// <summary>
/// Зміст: Запит на зміну порядку медіафайлів для пристрою
/// </summary>
public record ReorderDeviceMediaRequest(
    Guid DeviceId,
    List<Guid> OrderedAssignmentIds
);
