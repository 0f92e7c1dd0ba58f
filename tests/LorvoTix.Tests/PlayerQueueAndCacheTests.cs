/*
 * Checks ScreenQueue ordering under each playlist playback mode, and the filters
 * PlaylistCache.Load applies to a saved grade and to a scan of the media folder. Builders create
 * items with fresh Guids, and Play records the current item before each Advance. Every test starts
 * from a cleared test environment.
 */
using LorvoTix.Player.Models;
using LorvoTix.Player.Services;
using LorvoTix.Shared.DTOs.News;
using LorvoTix.Shared.Enums;

namespace LorvoTix.Tests;

public class PlayerQueueAndCacheTests
{
    /// <summary>
    /// xUnit creates a new instance per test, so the environment is cleared before each one.
    /// </summary>
    public PlayerQueueAndCacheTests() => TestEnvironment.Clear();

    private static LocalMediaItem Item(string name, MediaType type = MediaType.Image) =>
        new() { MediaId = Guid.NewGuid(), FileName = name, MediaType = type };

    private static LocalMediaItem Playlist(PlaylistPlaybackMode mode, params string[] children) =>
        new()
        {
            MediaId = Guid.NewGuid(),
            FileName = "playlist",
            MediaType = MediaType.Playlist,
            PlaybackMode = mode,
            Children = children.Select(c => Item(c)).ToList(),
        };

    private static List<string> Play(ScreenQueue queue, int steps)
    {
        var shown = new List<string>();
        for (var i = 0; i < steps; i++)
        {
            shown.Add(queue.CurrentPlayable!.FileName);
            queue.Advance();
        }
        return shown;
    }

    [Fact]
    public void ScreenQueue_PlaysPlaylistInOrderThenNextSlot()
    {
        var queue = new ScreenQueue();
        queue.Reset([Item("a"), Playlist(PlaylistPlaybackMode.Mixed, "p1", "p2", "p3"), Item("b")]);

        // A Mixed playlist plays its children in order inside its slot, then the queue wraps:
        // seven steps over a, p1–p3, b end back at a and p1.
        Assert.Equal(["a", "p1", "p2", "p3", "b", "a", "p1"], Play(queue, 7));
        Assert.Equal(10, queue.SkipLimit);
    }

    [Fact]
    public void ScreenQueue_ShuffleShowsEachChildOncePerPass()
    {
        var queue = new ScreenQueue();
        queue.Reset([Playlist(PlaylistPlaybackMode.Shuffle, "p1", "p2", "p3", "p4"), Item("a")]);

        var shown = Play(queue, 10);
        // Each Shuffle pass shows every child once in some order; sorting the slices compares them
        // as sets. shown[4] is the next slot, and shown[5..9] is the second pass.
        Assert.Equal(["p1", "p2", "p3", "p4"], shown[..4].Order());
        Assert.Equal("a", shown[4]);
        Assert.Equal(["p1", "p2", "p3", "p4"], shown[5..9].Order());
    }

    [Fact]
    public void ScreenQueue_OnePerRoundResumesWhereItLeft()
    {
        var queue = new ScreenQueue();
        var playlist = Playlist(PlaylistPlaybackMode.OnePerRound, "p1", "p2", "p3");
        queue.Reset([playlist, Item("a")]);

        // OnePerRound shows one child per round, alternating with the other slot.
        Assert.Equal(["p1", "a", "p2", "a"], Play(queue, 4));

        // A mesma playlist numa grade nova continua do cursor; a que sai da grade o perde.
        queue.Reset([playlist]);
        // After p1 and p2 the cursor sits at p3, then wraps to p1.
        Assert.Equal(["p3", "p1"], Play(queue, 2));
        queue.Reset([Item("b")]);
        queue.Reset([playlist]);
        Assert.Equal("p1", queue.CurrentPlayable!.FileName);
    }

    [Fact]
    public void ScreenQueue_EmptyGradeHasNothingCurrent()
    {
        var queue = new ScreenQueue();
        queue.Reset([]);
        // Advance on an empty queue must not throw, and nothing becomes current.
        queue.Advance();

        Assert.True(queue.IsEmpty);
        Assert.Null(queue.CurrentPlayable);
    }

    [Fact]
    public void PlaylistCache_LoadKeepsFilesThatExistAndNewsWithHeadlines()
    {
        var kept = Item("kept.png");
        kept.LocalPath = Path.Combine(ConfigService.MediaDir, "kept.png");
        File.WriteAllText(kept.LocalPath, "png");
        var gone = Item("gone.png");
        gone.LocalPath = Path.Combine(ConfigService.MediaDir, "gone.png");
        var news = Item("saude", MediaType.News);
        news.AppTopic = "saude";

        // gone has no file on disk and the news item has no cached feed, so only kept survives the
        // load.
        PlaylistCache.Save(42, [kept, gone, news]);
        Assert.Equal([kept.MediaId], PlaylistCache.Load().Select(i => i.MediaId));

        NewsCache.Save("saude", new NewsFeedDto("saude", "Saúde", DateTime.UtcNow,
            [new NewsHeadlineDto("Vacinação", "", "Fonte", null, "", null)]));
        // Once a feed with a headline exists for its topic, the news item passes the filter.
        Assert.Equal([kept.MediaId, news.MediaId], PlaylistCache.Load().Select(i => i.MediaId));

        Assert.True(PlaylistCache.TryReadVersion(out var version));
        Assert.Equal(42, version);
    }

    [Fact]
    public void PlaylistCache_WithoutCacheScansMediaFolder()
    {
        var id = Guid.NewGuid();
        // A file named {Guid}_name keeps that Guid as its MediaId, and one without the prefix is
        // still loaded; the empty file is dropped, leaving two items.
        File.WriteAllText(Path.Combine(ConfigService.MediaDir, $"{id}_bem_vindo.png"), "png");
        File.WriteAllText(Path.Combine(ConfigService.MediaDir, "aviso.mp4"), "mp4");
        File.WriteAllText(Path.Combine(ConfigService.MediaDir, "vazio.png"), "");

        // Sorting by MediaType puts Image before Video, following the enum order.
        var items = PlaylistCache.Load().OrderBy(i => i.MediaType).ToList();

        // A folder scan yields no saved version.
        Assert.False(PlaylistCache.TryReadVersion(out _));
        Assert.Equal(2, items.Count);
        // Scanned images get a 15 s duration; videos get none.
        Assert.Equal((id, MediaType.Image, (double?)15), (items[0].MediaId, items[0].MediaType, items[0].DurationSeconds));
        Assert.Equal((MediaType.Video, (double?)null), (items[1].MediaType, items[1].DurationSeconds));
    }
}
