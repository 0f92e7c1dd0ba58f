namespace LorvoTix.Shared.DTOs.News;

/// <summary>
/// Single headline of a news feed.
/// </summary>
public record NewsHeadlineDto(
    string Title,
    string Summary,
    string Source,
    string? ImageUrl,
    string Link,
    DateTime? PublishedAt);

/// <summary>
/// Container with the topic the feed was filtered on and its list of headlines.
/// </summary>
public record NewsFeedDto(
    string Topic,
    string TopicLabel,
    DateTime FetchedAtUtc,
    List<NewsHeadlineDto> Items);
