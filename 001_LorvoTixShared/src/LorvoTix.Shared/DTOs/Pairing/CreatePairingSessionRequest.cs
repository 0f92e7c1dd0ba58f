/*
 * Carries a machine identifier and player version when requesting a new pairing session.
 */
namespace LorvoTix.Shared.DTOs.Pairing;

public record CreatePairingSessionRequest(string MachineId, string PlayerVersion);
