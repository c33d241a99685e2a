/*
 * Checks the scoreboard screens and the list type behind them. One test seeds two global boards
 * and walks the global, local and friends views with triggers, X, Y and Back. Another traces
 * TopScoreListContainer's keep-best and size rules directly. The third starts an
 * OnlineDataSyncManager for a second gamer and checks its entry reaches the running game and flags
 * the scoreboard for saving. Pad here runs a shorter 0.1 seconds of frames, then waits up to 30
 * frames.
 */
using System;
using System.IO;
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
                    // Fills two blocks of 26 entries at indices 0–25 and 1000–1025. l is 0 for i
                    // below 26 and 1000 above, r is the slot; slots 0–24 get g0..g24 scoring 25000
                    // down to 1000, and slot 25 gets tag at 2500. For example, i = 27 gives index
                    // 1001, g1, 24000.
                    for (int i = 0; i < 52; i++)
                    {
                        int l = i / 26 * 1000, r = i % 26;
                        game.stats.global_names[l + r] = r < 25 ? "g" + r : "tag";
                        game.stats.global_scores[l + r] = r < 25 ? (25 - r) * 1000 : 2500;
                    }
                    // Run after seeding so the boards are built from the arrays just filled.
                    game.LoadGlobalScores();
                    // The only local entry, which the local view shows first.
                    game.stats.AddLocalScore(1000000000L, 7, "loc", 0);

                    Play.Pad(game, "press Start");
                    Assert.True(Play.Until(game, () => game.game_state == GameState.GS_WAVES_SELECT && game.sub_state == 1));
                    // Wave select opens on the global view (sb_state 2), page 0, with g0 at rank
                    // 1.
                    Assert.Equal((2, "g0", 1), (game.sb_state, game.sb_names[0], game.sb_rank[0]));

                    // Pages hold 10 rows, so page 1 starts at rank 11 with g10.
                    Pad(game, "press RT", () => game.sb_page == 1);
                    Assert.Equal(("g10", 11), (game.sb_names[0], game.sb_rank[0]));

                    // From page 1 the first LT reaches page 0 and the second wraps to the last
                    // page, 2. tag sits at rank 24 (after g0..g22, scoring 25000..3000), which is
                    // row 3 of page 2. Row 6 would be rank 27 of 26, so it is empty with rank -1.
                    Pad(game, "press LT\npress LT", () => game.sb_page == 2);
                    Assert.Equal(("tag", 24), (game.sb_names[3], game.sb_rank[3]));
                    Assert.Equal(("", -1), (game.sb_names[6], game.sb_rank[6]));

                    // X cycles the views: global (2) to local (0), which resets to page 0.
                    Pad(game, "press X", () => game.sb_state == 0);
                    Assert.Equal((0, "loc"), (game.sb_page, game.sb_names[0]));

                    // The friends view (1) holds only the two friends and the signed-in tag,
                    // ranked among themselves by score: g5 20000, g20 5000, tag 2500.
                    Pad(game, "press X", () => game.sb_state == 1);
                    Assert.Equal(new[] { "g5", "g20", "tag", "" }, game.sb_names[0..4]);
                    Assert.Equal(new[] { 1, 2, 3, -1 }, game.sb_rank[0..4]);

                    // X returns to global, then Y jumps to the page holding the signed-in
                    // gamertag, page 2.
                    Pad(game, "press X\npress Y", () => game.sb_state == 2 && game.sb_page == 2);
                    Assert.Equal(("tag", 24), (game.sb_names[3], game.sb_rank[3]));

                    Pad(game, "press Back", () => game.game_state == GameState.GS_MAIN_MENU && game.sub_state == 1);
                    // Both seeded blocks rank the same, so the challenge board's page 1 also
                    // starts with g10 at rank 11.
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
        public void ListKeepsEachGamertagsBestWithinTheSizeAndAMissingGamertagGivesPageZero()
        {
            // Size 3 trace: a100 and b300 enter; a50 is refused because a already has more; a200
            // replaces a's 100; c10 takes the last slot; d5 is refused when full and lowest; e250
            // pushes c10 out. This leaves b300, e250, a200.
            TopScoreListContainer c = new TopScoreListContainer(1, 3, null);
            Assert.True(c.AddEntryRaw(0, new TopScoreEntry("a", 100, 1)));
            Assert.True(c.AddEntryRaw(0, new TopScoreEntry("b", 300, 1)));
            Assert.False(c.AddEntryRaw(0, new TopScoreEntry("a", 50, 1)));
            Assert.True(c.AddEntryRaw(0, new TopScoreEntry("a", 200, 1)));
            Assert.True(c.AddEntryRaw(0, new TopScoreEntry("c", 10, 1)));
            Assert.False(c.AddEntryRaw(0, new TopScoreEntry("d", 5, 1)));
            Assert.True(c.AddEntryRaw(0, new TopScoreEntry("e", 250, 1)));

            TopScoreEntry[] page = new TopScoreEntry[3];
            c.fillPageFromFullList(0, 0, page);
            Assert.Equal(("b", "e", "a", 200L), (page[0].Gamertag, page[1].Gamertag, page[2].Gamertag, page[2].Score));

            page = new TopScoreEntry[2];
            // A gamertag not on the list gives page 0, filled from the top.
            Assert.Equal(0, c.fillPageThatContainsGamertagFromFullList(0, page, "nobody"));
            Assert.Equal("b", page[0].Gamertag);
        }

        // A full game with a LIVE gamer syncs its scoreboard: another console's entry reaches it and is saved later
        [Fact]
        public void FullGameSyncsWithAnotherConsoleAndMarksTheScoreboardForSaving()
        {
            Guide.SimulateTrialMode = false;
            SignedInGamer.SignIn(PlayerIndex.One, "tag", true);
            SignedInGamer other = SignedInGamer.SignIn(PlayerIndex.Two, "B", true);
            // A second sync manager that acts for gamer B with its own list, separate from the
            // game's own.
            OnlineDataSyncManager sync = new OnlineDataSyncManager(0, null);
            try
            {
                using (BrivoLor game = Play.Start())
                {
                    // Set after Play.Start so any save goes to its own subfolder.
                    EasyStorage.SharedSaveDevice.RootFolder = Path.Combine(Play.SaveFolder, "sync");
                    Play.Pad(game, "press Start");
                    Assert.True(Play.Until(game, () => game.game_state == GameState.GS_MAIN_MENU));
                    Assert.False(game.save_scoreboard);

                    TopScoreListContainer scores = new TopScoreListContainer(BrivoLor.SCOREBOARDS, 10, null);
                    // B's entry goes on board 1 with score 600 and combo 5.
                    scores.AddEntryRaw(1, new TopScoreEntry("B", 600, 5));
                    sync.start(other, scores);
                    // One update with 16 ms elapsed lets B's manager run, then two game frames let
                    // the game take in the entry.
                    sync.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));
                    Play.Frames(game, 2);

                    Assert.True(game.save_scoreboard);
                    // Switching to the global view and loading its data shows B's received entry
                    // at rank 1.
                    game.sb_state = 2;
                    game.LoadSBData(0, 1);
                    Assert.Equal(("B", 600L, 5, 1), (game.sb_names[0], game.sb_scores[0], game.sb_combos[0], game.sb_rank[0]));
                }
            }
            finally
            {
                // Stopped here so the manager does not outlive the test.
                sync.stop(null);
                SignedInGamer.SignOut(PlayerIndex.One);
                SignedInGamer.SignOut(PlayerIndex.Two);
                Guide.SimulateTrialMode = true;
            }
        }
    }
}
