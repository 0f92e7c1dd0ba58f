namespace LorvoTix.Shared.DTOs.DeviceMedia;

/// <summary>
/// Зміст: Відповідь з інформацією про оновлені пристрої
/// </summary>
public record AssignMediaResponse(
    int UpdatedDevices,
    List<DeviceManifestVersionDto> ManifestVersions
);

public record DeviceManifestVersionDto(
    Guid DeviceId,
    int Version
);
