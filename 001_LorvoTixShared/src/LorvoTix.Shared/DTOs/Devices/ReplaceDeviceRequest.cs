/*
 * Request record whose only field is the pairing code for a device replacement.
 */
namespace LorvoTix.Shared.DTOs.Devices;

public record ReplaceDeviceRequest(string PairingCode);
