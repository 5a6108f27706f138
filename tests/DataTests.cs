/*
 * Exercises the SQLite-backed store through its singleton: favourite albums, favourite songs and
 * their order, download records, and downloaded books. Every test takes the same shared instance,
 * so rows left by other tests may be present. The tests therefore look up only their own ids
 * rather than counting all rows. The song test empties the favourite list first, because it
 * asserts the whole order.
 */
using System.Linq;
using Bean;
using Data;
using DL;
using Xunit;

public class DataTests
{
    /// <summary>
    /// Every test comes through here, so the environment is initialised before the singleton is
    /// first taken.
    /// </summary>
    static SqliteHelper Db()
    {
        TestEnv.Init();
        return SqliteHelper.GetInstance();
    }

    [Fact]
    public void FavouriteAlbumsAreInsertedCheckedListedAndDeleted()
    {
        var db = Db();
        db.InsertAlbumItem(new Album("fa1", "Stories", "p.png", "lp.png", "about", "6"));
        // Inserting an id that is already stored keeps the first row's fields: the name,
        // description and price read back below come from the first insert, not the second.
        db.InsertAlbumItem(new Album("fa1", "Renamed"));

        Assert.True(db.CheckAlbumCollectState("fa1"));
        var stored = db.GetAlbums().Single(a => a.id == "fa1");
        Assert.Equal(new[] { "Stories", "about", "6" }, new[] { stored.name, stored.desc, stored.price });

        db.DelAlbumItem("fa1");
        Assert.False(db.CheckAlbumCollectState("fa1"));
        Assert.DoesNotContain(db.GetAlbums(), a => a.id == "fa1");
    }

    [Fact]
    public void FavouriteSongsKeepTheirOrderWhenMovedEitherWay()
    {
        var db = Db();
        // Clears all favourite songs so the four inserted below start as a, b, c, d with orders 0
        // to 3.
        foreach (var s in db.GetSongs()) db.DelAudioItem(s.id);
        foreach (var id in new[] { "a", "b", "c", "d" }) db.InsertAudioItem(new Song(id, "title " + id));
        Assert.True(db.CheckAudioCollectState("c"));

        // Moving b from position 1 down to 3 shifts c and d up one place each, giving a c d b.
        db.MoveAudioItemDown("b", 1, 3);
        Assert.Equal("acdb", string.Concat(db.GetSongs().Select(s => s.id)));
        // Moving b back up from 3 to 0 pushes a, c and d down one place, giving b a c d, and the
        // orders stay 0 to 3 with no gaps.
        db.MoveAudioItemUp("b", 3, 0);
        Assert.Equal("bacd", string.Concat(db.GetSongs().Select(s => s.id)));
        Assert.Equal(new[] { 0, 1, 2, 3 }, db.GetSongs().Select(s => s.order));

        db.DelAudioItem("a");
        Assert.False(db.CheckAudioCollectState("a"));
    }

    [Fact]
    public void DownloadRecordsRoundTripAndAMissingOneReadsAsWaiting()
    {
        var db = Db();
        var song = new Song("dl1", "Song", "intro", "p.png", "http://x/dl1.wav", "http://x/dl1.lrc") { dlStatus = Status.STATUS_WAITING };
        db.InsertDLAudioItem(song);
        Assert.True(db.CheckDLAudioItem("dl1"));

        db.UpdateDLStatus("dl1", Status.STATUS_DOWNLOADING);
        db.UpdateDLPercent("dl1", 48);
        db.updateDLPath("dl1", "/tmp/dl1.wav");
        Assert.Equal(Status.STATUS_DOWNLOADING, db.GetDLStatus("dl1"));
        Assert.Equal(48, db.GetDLPercent("dl1"));
        Assert.Equal("/tmp/dl1.wav", db.getDLPath("dl1"));
        Assert.Equal("Song", db.GetAllDLAudioItems().Single(s => s.id == "dl1").title);

        db.delDLAudioItem("dl1");
        Assert.Null(db.GetDLAudioItem("dl1"));
        // Once the record is deleted, the status and percent getters fall back to waiting and 0
        // rather than failing.
        Assert.Equal(Status.STATUS_WAITING, db.GetDLStatus("dl1"));
        Assert.Equal(0, db.GetDLPercent("dl1"));
    }

    [Fact]
    public void DownloadedBooksAreRecordedAndDeleted()
    {
        var db = Db();
        db.InsertBookItem(new BookItem { id = "bk1", name = "Book", pic = "p.png", type = 2 });
        Assert.Equal(2, db._GetAllBooks().Single(b => b.id == "bk1").type);
        db.DelBookItem("bk1");
        Assert.DoesNotContain(db._GetAllBooks(), b => b.id == "bk1");
    }
}
