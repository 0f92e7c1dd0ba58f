/*
 * Carries a pairing code, optional name, location, description and existing device id, with
 * orientation defaulting to landscape.
 */
namespace LorvoTix.Shared.DTOs.Devices;

using LorvoTix.Shared.Enums;

public record ClaimDeviceRequest(
    string PairingCode,
    string? DeviceName = null,
    string? Location = null,
    string? Description = null,
    Guid? ExistingDeviceId = null,
    ScreenOrientation Orientation = ScreenOrientation.Landscape
);
