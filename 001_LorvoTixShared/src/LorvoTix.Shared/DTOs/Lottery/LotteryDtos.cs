namespace LorvoTix.Shared.DTOs.Lottery;

/// <summary>Resultado de um sorteio de loteria.</summary>
public record LotteryDrawDto(
    string GameKey,
    string GameLabel,
    int Contest,
    string DrawDate,
    List<string> Numbers,
    List<string>? ExtraNumbers,
    string? NextPrize,
    int? Winners,
    string? Location
);

/// <summary>Quadro de loteria (várias loterias no mesmo fetch).</summary>
public record LotteryBoardDto(
    DateTime FetchedAtUtc,
    List<LotteryDrawDto> Games
);
