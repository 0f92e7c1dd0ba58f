namespace LorvoTix.Shared.DTOs.Weather;

/// <summary>Um dia da previsão do tempo.</summary>
public record WeatherDayDto(DateOnly Date, string Weekday, int Code, string Description, string Icon, double TempMin, double TempMax);
