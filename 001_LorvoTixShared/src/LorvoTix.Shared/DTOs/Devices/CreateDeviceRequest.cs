/*
 * Describes a device by name, optional location and description, with orientation defaulting to
 * landscape.
 */
namespace LorvoTix.Shared.DTOs.Devices;

using LorvoTix.Shared.Enums;

public record CreateDeviceRequest(
    string Name,
    string? Location,
    string? Description,
    ScreenOrientation Orientation = ScreenOrientation.Landscape
);
