/*
 * Sends a log level and message, plus an optional untyped payload that defaults to null.
 */
namespace LorvoTix.Shared.DTOs.Player;

public record PlayerLogRequest(string Level, string Message, object? Payload = null);
