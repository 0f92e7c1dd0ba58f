/*
 * Positional records for weather data: a city's current reading with a list of daily entries, a
 * stored location, a request that sets coordinates, and city search suggestions.
 */
namespace LorvoTix.Shared.DTOs.Weather;

public record WeatherCurrentDto(
    double Temperature,
    int Humidity,
    double WindKmh,
    int Code,
    string Description,
    string Icon);

/// <summary>
/// Record equality compares Daily by list reference, so two forecasts holding separate lists with
/// the same entries are not equal.
/// </summary>
public record WeatherDto(
    string CityKey,
    string CityLabel,
    string Timezone,
    DateTime FetchedAtUtc,
    WeatherCurrentDto Current,
    List<WeatherDayDto> Daily);

public record WeatherLocationDto(
    string? CityName,
    double? Latitude,
    double? Longitude,
    bool IsConfigured);

public record UpdateWeatherLocationRequest(
    string CityName,
    double Latitude,
    double Longitude);

public record WeatherCitySuggestionDto(
    string Name,
    string Label,
    double Latitude,
    double Longitude);
