/*
 * Tests TopScoreListContainer. The list keeps one best entry per gamertag, lowest first, up to a
 * cap. The tests also cover ranked pages from the full and filtered lists, finding the page that
 * holds a gamertag, and a byte-exact save and load round trip. Two tests use the running game: one
 * sees the hiscore screen open on the player's page, and one has two OnlineDataSyncManagers
 * exchange shared entries. Those two managers talk as two consoles through the in-process network
 * session stub.
 */
using System;
using System.IO;
using System.Reflection;
using Cars;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Cars.Tests
{
    public class HighScoreTests
    {
        const int LIST = (int)FrontEndMenuGame.HighscoreTypes.BEST_OVERALL_TIME;

        /// <summary>
        /// An empty page slot shows as "-". For example, a page holding eve at rank 1 with score
        /// 50, followed by an empty slot, reads "1.eve:50 -".
        /// </summary>
        static string Names(TopScoreEntry[] page)
        {
            string names = "";
            foreach (TopScoreEntry entry in page)
                names += (entry == null) ? "- " : entry.RankAtLastPageFill + "." + entry.Gamertag + ":" + entry.Score + " ";
            return names.Trim();
        }

        [Fact]
        public void ListsKeepTheBestEntryPerGamertagLowestFirstUpToTheCap()
        {
            // The second argument is the cap of 3 entries per list.
            TopScoreListContainer scores = new TopScoreListContainer(1, 3);
            scores.addEntry(LIST, new TopScoreEntry("bob", 300, true), null);
            scores.addEntry(LIST, new TopScoreEntry("amy", 200, true), null);
            // Tracing the adds: bob's 400 is worse than his 300 and is dropped, and his later 100
            // replaces the 300. The order is then eve 50, bob 100, amy 200, cat 250, dan 500, and
            // the cap keeps the first three. Cat is missing because of the cap, and the fourth
            // page slot stays null.
            scores.addEntry(LIST, new TopScoreEntry("bob", 400, true), null);
            scores.addEntry(LIST, new TopScoreEntry("cat", 250, false), null);
            scores.addEntry(LIST, new TopScoreEntry("bob", 100, true), null);
            scores.addEntry(LIST, new TopScoreEntry("dan", 500, true), null);
            scores.addEntry(LIST, new TopScoreEntry("eve", 50, true), null);

            TopScoreEntry[] page = new TopScoreEntry[4];
            scores.fillPageFromFullList(LIST, 0, page);
            Assert.Equal("1.eve:50 2.bob:100 3.amy:200 -", Names(page));
            Assert.Equal(3, scores.getFullListSize(LIST));
            Assert.False(scores.containsEntryForGamertag(LIST, "cat"));
        }

        [Fact]
        public void PagesRankTheirEntriesAndFindTheGamertagsPage()
        {
            TopScoreListContainer scores = new TopScoreListContainer(1, 100);
            SignedInGamer us = Gamer.SignedInGamers[PlayerIndex.One];
            // The names get scores 0, 10, 20, 30 and 40, so the signed-in gamer comes last, at
            // rank 5.
            string[] names = { "a", "b", "c", "d", us.Gamertag };
            for (int i = 0; i < names.Length; i++)
                scores.addEntry(LIST, new TopScoreEntry(names[i], 10 * i, true), null);

            TopScoreEntry[] page = new TopScoreEntry[2];
            // Pages are two entries long, so page 1 holds ranks 3 and 4. Page 3 would start at
            // rank 7, past the five entries, and is all empty.
            scores.fillPageFromFilteredList(LIST, 1, page, us);
            Assert.Equal("3.c:20 4.d:30", Names(page));
            scores.fillPageFromFullList(LIST, 3, page);
            Assert.Equal("- -", Names(page));

            // Rank 5 is on page 2 (ranks 5 and 6), so 2 is returned with the second slot empty; d,
            // at rank 4, is on page 1.
            Assert.Equal(2, scores.fillPageThatContainsGamertagFromFilteredList(LIST, page, us));
            Assert.Equal("5." + us.Gamertag + ":40 -", Names(page));
            Assert.Equal(1, scores.fillPageThatContainsGamertagFromFullList(LIST, page, "d"));
            Assert.Equal("3.c:20 4.d:30", Names(page));
        }

        [Fact]
        public void TheLocalTableOpensOnThePlayersPageAndPagesOnFromIt()
        {
            TestSetup.OnGameThread(() =>
            {
                G game = TestSetup.StartAtFrontEnd();
                // The game's private static list is swapped for a test list through reflection,
                // and the real one is put back in finally.
                FieldInfo field = typeof(G).GetField("scores", BindingFlags.NonPublic | BindingFlags.Static);
                object saved = field.GetValue(null);
                try
                {
                    // Eight better entries put the player at rank 9, on the second page.
                    TopScoreListContainer scores = new TopScoreListContainer(1, 100);
                    for (int i = 1; i <= 8; i++)
                        scores.addEntry(LIST, new TopScoreEntry("other" + i, i, true), null);
                    scores.addEntry(LIST, new TopScoreEntry(Gamer.SignedInGamers[PlayerIndex.One].Gamertag, 100, true), null);
                    field.SetValue(null, scores);

                    game.GotoHiscores();
                    TextPopup text = (TextPopup)TestSetup.Private(G.CurrentScreen, "text");
                    // The table opens on the page whose first line is rank 8; after 70 frames, Up
                    // pages back to the page starting at rank 1.
                    Assert.StartsWith("8 : other8", text.Lines[0]);
                    TestSetup.RunUntil(game, () => false, 70);
                    TestSetup.Press(game, Keys.Up);
                    Assert.StartsWith("1 : other1", text.Lines[0]);
                }
                finally
                {
                    // A save that came due meanwhile wrote these entries: the player's own go back.
                    field.SetValue(null, saved);
                    game.SaveHighscores();
                }
            });
        }

        [Fact]
        public void TheSavedFileReadsBackWhole()
        {
            TopScoreListContainer scores = new TopScoreListContainer(2, 50);
            // A score above a million and an entry with the flag set to false both have to survive
            // the round trip. The save of the reloaded list has to match the first save byte for
            // byte.
            scores.addEntry(LIST, new TopScoreEntry("amy", 1000250, true), null);
            scores.addEntry(LIST, new TopScoreEntry("bob", 999, false), null);
            scores.addEntry(1, new TopScoreEntry("cat", 7, true), null);

            MemoryStream saved = new MemoryStream();
            scores.save(new BinaryWriter(saved));
            TopScoreListContainer read = new TopScoreListContainer(new BinaryReader(new MemoryStream(saved.ToArray())));
            MemoryStream again = new MemoryStream();
            read.save(new BinaryWriter(again));

            Assert.Equal(saved.ToArray(), again.ToArray());
            TopScoreEntry[] page = new TopScoreEntry[3];
            // The filtered list includes bob even though his flag is false, ranked lowest first.
            read.fillPageFromFilteredList(LIST, 0, page, Gamer.SignedInGamers[PlayerIndex.One]);
            Assert.Equal("1.bob:999 2.amy:1000250 -", Names(page));
        }

        [Fact]
        public void TwoConsolesExchangeTheirSharedEntries()
        {
            SignedInGamer us = Gamer.SignedInGamers[PlayerIndex.One];
            TopScoreListContainer first = new TopScoreListContainer(1, 100);
            TopScoreListContainer second = new TopScoreListContainer(1, 100);
            OnlineDataSyncManager firstManager = new OnlineDataSyncManager(7, TestSetup.Game);
            OnlineDataSyncManager secondManager = new OnlineDataSyncManager(7, TestSetup.Game);
            // The unshared entry is added with its flag set to false, and it is the one that the
            // second console must never receive.
            first.addEntry(LIST, new TopScoreEntry(us.Gamertag, 100, true), firstManager);
            first.addEntry(LIST, new TopScoreEntry("unshared", 200, false), firstManager);
            second.addEntry(LIST, new TopScoreEntry("bob", 300, true), secondManager);

            firstManager.start(us, first);
            secondManager.start(us, second);
            GameTime time = new GameTime();
            secondManager.Update(time);
            firstManager.Update(time);
            // A new entry on a running manager goes to the other console too.
            first.addEntry(LIST, new TopScoreEntry("late", 50, true), firstManager);
            // Stopping waits for the records of the console that was sent ours.
            bool stopped = false;
            // Stop is given a callback. It does not run at once, only after up to ten rounds of
            // updates on both managers let the exchange finish.
            secondManager.stop(() => stopped = true, true);
            Assert.False(stopped);
            for (int i = 0; i < 10 && !stopped; i++)
            {
                firstManager.Update(time);
                secondManager.Update(time);
            }

            Assert.True(stopped);
            // Bob moved from the second console to the first, and the late entry, added while
            // first was running, reached the second.
            Assert.True(first.containsEntryForGamertag(LIST, "bob"));
            Assert.True(second.containsEntryForGamertag(LIST, "late"));
            Assert.False(second.containsEntryForGamertag(LIST, "unshared"));
            TopScoreEntry[] page = new TopScoreEntry[3];
            second.fillPageFromFullList(LIST, 0, page);
            // The second console's full list merges both sides: late 50, the signed-in gamer's 100
            // and bob 300.
            Assert.Equal("1.late:50 2." + us.Gamertag + ":100 3.bob:300", Names(page));
            // The received entries are not in the second console's own table.
            second.fillPageFromFilteredList(LIST, 0, page, us);
            Assert.Equal("1.bob:300 - -", Names(page));
            // The second console's filtered list has no entry for the signed-in gamer, so looking
            // for that gamer's page throws.
            Assert.ThrowsAny<Exception>(() => second.fillPageThatContainsGamertagFromFilteredList(LIST, page, us));
            firstManager.stop(null, false);
        }
    }
}
