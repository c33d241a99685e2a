using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Fireball.Tests
{
    public class ScoreboardTests
    {
        static void Pad(BrivoLor game, string script, Func<bool> done)
        {
            Play.Pad(game, script, 0.1);
            Assert.True(Play.Until(game, done, 30));
        }

        [Fact]
        public void WaveAndChallengeSelectsPageSwitchBoardsAndFindMyGamertagWhenSignedInToTheFullGame()
        {
            Guide.SimulateTrialMode = false;
            SignedInGamer gamer = SignedInGamer.SignIn(PlayerIndex.One, "tag", true);
            gamer.AddFriend("g5");
            gamer.AddFriend("g20");
            try
            {
                using (BrivoLor game = Play.Start())
                {
                    Play.Pad(game, "press Start");
                    Assert.True(Play.Until(game, () => game.game_state == GameState.GS_MAIN_MENU));
                    for (int i = 0; i < 52; i++)
                    {
                        int l = i / 26 * 1000, r = i % 26;
                        game.stats.global_names[l + r] = r < 25 ? "g" + r : "tag";
                        game.stats.global_scores[l + r] = r < 25 ? (25 - r) * 1000 : 2500;
                    }
                    game.LoadGlobalScores();
                    game.stats.AddLocalScore(1000000000L, 7, "loc", 0);

                    Play.Pad(game, "press Start");
                    Assert.True(Play.Until(game, () => game.game_state == GameState.GS_WAVES_SELECT && game.sub_state == 1));
                    Assert.Equal((2, "g0", 1), (game.sb_state, game.sb_names[0], game.sb_rank[0]));

                    Pad(game, "press RT", () => game.sb_page == 1);
                    Assert.Equal(("g10", 11), (game.sb_names[0], game.sb_rank[0]));

                    Pad(game, "press LT\npress LT", () => game.sb_page == 2);
                    Assert.Equal(("tag", 24), (game.sb_names[3], game.sb_rank[3]));
                    Assert.Equal(("", -1), (game.sb_names[6], game.sb_rank[6]));

                    Pad(game, "press X", () => game.sb_state == 0);
                    Assert.Equal((0, "loc"), (game.sb_page, game.sb_names[0]));

                    Pad(game, "press X", () => game.sb_state == 1);
                    Assert.Equal(new[] { "g5", "g20", "tag", "" }, game.sb_names[0..4]);
                    Assert.Equal(new[] { 1, 2, 3, -1 }, game.sb_rank[0..4]);

                    Pad(game, "press X\npress Y", () => game.sb_state == 2 && game.sb_page == 2);
                    Assert.Equal(("tag", 24), (game.sb_names[3], game.sb_rank[3]));

                    Pad(game, "press Back", () => game.game_state == GameState.GS_MAIN_MENU && game.sub_state == 1);
                    Pad(game, "press DPadDown\npress Start", () => game.game_state == GameState.GS_CHALLENGE_SELECT && game.sub_state == 1);
                    Pad(game, "press RT", () => game.sb_page == 1);
                    Assert.Equal(("g10", 11), (game.sb_names[0], game.sb_rank[0]));
                }
            }
            finally
            {
                SignedInGamer.SignOut(PlayerIndex.One);
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void FullListKeepsEachGamertagsBestWithinTheSizeBestFirstAndPagesWithRanks()
        {
            TopScoreListContainer c = new TopScoreListContainer(2, 3, null);
            Assert.True(c.AddEntryRaw(1, new TopScoreEntry("a", 100, 1)));
            Assert.True(c.AddEntryRaw(1, new TopScoreEntry("b", 300, 1)));
            Assert.False(c.AddEntryRaw(1, new TopScoreEntry("a", 50, 1)));
            Assert.True(c.AddEntryRaw(1, new TopScoreEntry("a", 200, 1)));
            Assert.True(c.AddEntryRaw(1, new TopScoreEntry("c", 10, 1)));
            Assert.False(c.AddEntryRaw(1, new TopScoreEntry("d", 5, 1)));
            Assert.True(c.AddEntryRaw(1, new TopScoreEntry("e", 250, 1)));
            Assert.Equal((3, 0), (c.getFullListSize(1), c.getFullListSize(0)));

            TopScoreEntry[] page = new TopScoreEntry[2];
            c.fillPageFromFullList(1, 0, page);
            Assert.Equal(("b", 1, "e", 2), (page[0].Gamertag, page[0].RankAtLastPageFill, page[1].Gamertag, page[1].RankAtLastPageFill));
            c.fillPageFromFullList(1, 1, page);
            Assert.Equal(("a", 200L, 3), (page[0].Gamertag, page[0].Score, page[0].RankAtLastPageFill));
            Assert.Null(page[1]);
        }

        [Fact]
        public void FriendsListHoldsTheGamerAndFriendsRankedAmongThemAndGamertagPageIsFoundOrZero()
        {
            SignedInGamer g = SignedInGamer.SignIn(PlayerIndex.Four, "g12", true);
            try
            {
                g.AddFriend("g25");
                TopScoreListContainer c = new TopScoreListContainer(1, 100, null);
                for (int i = 0; i < 30; i++)
                    c.AddEntryRaw(0, new TopScoreEntry("g" + i, 1000 - i, 0));
                TopScoreEntry[] page = new TopScoreEntry[10];

                c.fillPageFromFilteredList(0, 0, page, g);
                Assert.Equal(("g12", 1, "g25", 2), (page[0].Gamertag, page[0].RankAtLastPageFill, page[1].Gamertag, page[1].RankAtLastPageFill));
                Assert.Null(page[2]);

                Assert.Equal(2, c.fillPageThatContainsGamertagFromFullList(0, page, "g25"));
                Assert.Equal(("g25", 26), (page[5].Gamertag, page[5].RankAtLastPageFill));
                Assert.Equal(0, c.fillPageThatContainsGamertagFromFilteredList(0, page, g));
                Assert.Equal(("g25", 2), (page[1].Gamertag, page[1].RankAtLastPageFill));
                Assert.Equal(0, c.fillPageThatContainsGamertagFromFullList(0, page, "nobody"));
                Assert.Equal("g0", page[0].Gamertag);
            }
            finally
            {
                SignedInGamer.SignOut(PlayerIndex.Four);
            }
        }

        [Fact]
        public void TwoSyncManagersInOneProcessGiveEachContainerTheOthersEntries()
        {
            SignedInGamer a = SignedInGamer.SignIn(PlayerIndex.Two, "A", true);
            SignedInGamer b = SignedInGamer.SignIn(PlayerIndex.Three, "B", true);
            OnlineDataSyncManager ma = new OnlineDataSyncManager(7301, null);
            OnlineDataSyncManager mb = new OnlineDataSyncManager(7301, null);
            BrivoLor game = Play.Start();
            try
            {
                TopScoreListContainer ca = new TopScoreListContainer(2, 10, game);
                TopScoreListContainer cb = new TopScoreListContainer(2, 10, game);
                ca.AddEntryRaw(0, new TopScoreEntry("A", 500, 3));
                ca.AddEntryRaw(1, new TopScoreEntry("A", 700, 4));
                cb.AddEntryRaw(0, new TopScoreEntry("B", 600, 5));
                ma.start(a, ca);
                mb.start(b, cb);
                GameTime t = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
                ma.Update(t);
                mb.Update(t);
                ma.Update(t);

                TopScoreEntry[] page = new TopScoreEntry[2];
                foreach (TopScoreListContainer c in new[] { ca, cb })
                {
                    c.fillPageFromFullList(0, 0, page);
                    Assert.Equal(("B", 600L, 5, "A", 500L), (page[0].Gamertag, page[0].Score, page[0].Combo, page[1].Gamertag, page[1].Score));
                    c.fillPageFromFullList(1, 0, page);
                    Assert.Equal(("A", 700L, null), (page[0].Gamertag, page[0].Score, page[1]));
                }
                Assert.True(game.save_scoreboard);
            }
            finally
            {
                game.Dispose();
                ma.stop(null);
                mb.stop(null);
                SignedInGamer.SignOut(PlayerIndex.Two);
                SignedInGamer.SignOut(PlayerIndex.Three);
            }
        }

        [Fact]
        public void StopCallsItsDelegateWhenSyncNeverStarted()
        {
            bool called = false;
            new OnlineDataSyncManager(0, null).stop(delegate { called = true; });
            Assert.True(called);
        }
    }
}
