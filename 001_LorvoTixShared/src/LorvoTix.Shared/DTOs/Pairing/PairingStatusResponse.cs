/*
 * Reports a pairing session's status; token, device and tenant fields default to null.
 */
using LorvoTix.Shared.Enums;

namespace LorvoTix.Shared.DTOs.Pairing;

public record PairingStatusResponse(
    PairingSessionStatus Status,
    string? DeviceToken = null,
    Guid? DeviceId = null,
    Guid? TenantId = null);
