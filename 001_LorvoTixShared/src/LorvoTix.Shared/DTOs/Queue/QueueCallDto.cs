namespace LorvoTix.Shared.DTOs.Queue;

/// <summary>Chamada de fila — broadcast via SignalR para as telas de painel.</summary>
/// <param name="Label">Rótulo formatado, ex: "MC012" ou "P001".</param>
/// <param name="IsPriority">true = preferencial, false = normal.</param>
/// <param name="Number">Número sequencial da ficha.</param>
/// <param name="RoomLabel">Guichê/sala que chamou, ex: "Triagem 1" ou null.</param>
/// <param name="CalledAtUtc">Timestamp UTC da chamada.</param>
public record QueueCallDto(
    string   Label,
    bool     IsPriority,
    int      Number,
    string?  RoomLabel,
    DateTime CalledAtUtc);
