/*
 * Returns a pairing code together with the DateTime at which it expires.
 */
namespace LorvoTix.Shared.DTOs.Pairing;

public record PairingSessionResponse(string PairingCode, DateTime ExpiresAt);
