namespace LorvoTix.Shared.DTOs.Media;

/// <summary>
/// Request to create an app-generated media asset of the given kind and topic.
/// </summary>
public record CreateAppRequest(
    string Kind,
    string Topic,
    double? DurationSeconds = 15.0);

/// <summary>
/// Request to change the duration of an existing media asset.
/// </summary>
public record UpdateMediaDurationRequest(double? DurationSeconds);
