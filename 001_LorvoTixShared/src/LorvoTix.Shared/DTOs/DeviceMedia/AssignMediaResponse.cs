namespace LorvoTix.Shared.DTOs.DeviceMedia;

/// <summary>
/// Resposta com os dispositivos atualizados.
/// </summary>
public record AssignMediaResponse(
    int UpdatedDevices,
    List<DeviceManifestVersionDto> ManifestVersions
);

/// <summary>
/// Pairs a device with its manifest version, listed in AssignMediaResponse.
/// </summary>
public record DeviceManifestVersionDto(
    Guid DeviceId,
    int Version
);
