/*
 * Drives whole game instances with scripted pad presses to check four things: the full game writes
 * its stats file and a new game reads it back, trial mode never saves, signing out player one
 * resets to the title, and a profile without purchase rights gets a refusal message. Tests share
 * static state through Guide.SimulateTrialMode and SignedInGamer, so each test that changes it
 * restores it in a finally block. The trial test sets neither and relies on that restore leaving
 * trial mode on.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Fireball.Tests
{
    public class SaveLoadTests
    {
        /// <summary>
        /// Play.Pad runs about 0.3 seconds of frames after the press, then up to 60 more frames are
        /// run waiting for the predicate. The test fails at this step if the predicate is still
        /// false.
        /// </summary>
        static void Step(BrivoLor game, string button, Func<bool> done)
        {
            Play.Pad(game, "press " + button);
            Assert.True(Play.Until(game, done, 60));
        }

        static BrivoLor StartToMainMenu(string root)
        {
            BrivoLor game = Play.Start();
            // Set after Play.Start, which itself points RootFolder at the per-process folder. A
            // null root keeps that folder.
            if (root != null)
                EasyStorage.SharedSaveDevice.RootFolder = root;
            Step(game, "Start", () => game.game_state == GameState.GS_MAIN_MENU);
            return game;
        }

        /// <summary>
        /// Matches only live plain-text elements whose string equals the text exactly.
        /// </summary>
        static bool Shows(UIManager ui, string text)
        {
            return ui.ui_element.Any(u => u.alive && u.type == UIElementType.JUST_TEXT && u.display_string == text);
        }

        [Fact]
        public void FullGamePauseQuitSavesFireballXmlAndANewGameLoadsWavesLifetimeScoreAndLocalBoard()
        {
            string root = Path.Combine(Play.SaveFolder, "saveload");
            string file = Path.Combine(root, "Fireball", "Fireball.xml");
            // Full game, so a save device exists; the finally block puts trial mode back on for
            // the other tests.
            Guide.SimulateTrialMode = false;
            try
            {
                using (BrivoLor game = StartToMainMenu(root))
                {
                    // The value 3 is asserted again after the reload, so it proves this field
                    // survives the trip through the file.
                    game.stats.high_wave_unlocked = 3;
                    Step(game, "Start", () => game.game_state == GameState.GS_WAVES_SELECT);
                    Step(game, "DPadDown", () => game.menu_selection == 1);
                    Step(game, "Start", () => game.game_state == GameState.GS_DIFFICULTY_SELECT);
                    Step(game, "Start", () => game.game_state == GameState.GS_GAMEPLAY && game.sub_state == 3);
                    // Without this the pause press at the next Step would be dropped and the wait
                    // would time out.
                    game.player_manager.player[0].alpha = 1f; // skip the spawn fade-in, during which Start is ignored
                    // 1234 and 7 are the values expected later in lifetime_score, local_scores[0]
                    // and local_combos[0].
                    game.AddScore(1234);
                    game.combo_biggest = 7;

                    // Pause menu path: Start pauses into pause_state 2, DPadDown picks item 1,
                    // Start moves to pause_state 3, DPadUp picks item 0, and Start leaves for wave
                    // select.
                    Step(game, "Start", () => game.paused && game.pause_state == 2);
                    Step(game, "DPadDown", () => game.menu_selection == 1);
                    Step(game, "Start", () => game.pause_state == 3);
                    Step(game, "DPadUp", () => game.menu_selection == 0);
                    Step(game, "Start", () => game.game_state == GameState.GS_WAVES_SELECT);
                    // The file can appear some frames after the state change, so this waits up to
                    // 60 frames.
                    Assert.True(Play.Until(game, () => File.Exists(file), 60));
                }

                // A second game on the same root folder, so every value checked below has to come
                // from the file written above.
                using (BrivoLor game = StartToMainMenu(root))
                {
                    // Loading can take a few frames, hence a wait rather than a direct check.
                    Assert.True(Play.Until(game, () => game.stats.lifetime_score == 1234L, 10));
                    Assert.Equal(3, game.stats.high_wave_unlocked);
                    // Only the first slot holds a score; the second staying 0 shows one entry was
                    // recorded, not two.
                    Assert.Equal(new[] { 1234L, 0L }, game.stats.local_scores.Take(2));
                    Assert.Equal(7, game.stats.local_combos[0]);
                    // No gamer is signed in here, so the entry carries the default name.
                    Assert.Equal("Fireball", game.stats.local_names[0]);
                }
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                // Deleting the folder makes the next run start without a saved file.
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }

        [Fact]
        public void TrialHasNoSaveDeviceAndNeverSaves()
        {
            string root = Path.Combine(Play.SaveFolder, "trial");
            using (BrivoLor game = StartToMainMenu(root))
            {
                Assert.True(game.trial_mode);
                Assert.DoesNotContain(game.Components, c => c is EasyStorage.SharedSaveDevice);
                Assert.False(game.InitializeSaveLoad());

                // Forced on to check that trial mode drops the flag instead of writing: after the
                // move to wave select it is false, no SAVING text shows, and the folder is never
                // created.
                game.save_scoreboard = true;
                Step(game, "Start", () => game.game_state == GameState.GS_WAVES_SELECT);
                Assert.False(game.save_scoreboard);
                Assert.False(Shows(game.ui_manager[1], "SAVING..."));
                Assert.False(Directory.Exists(root));
            }
        }

        [Fact]
        public void SignOutOfPlayerOneReturnsToTheTitleAsFireball()
        {
            // Signed in before the game starts so player_name is picked up as Tester at startup.
            SignedInGamer.SignIn(PlayerIndex.One, "Tester", false);
            try
            {
                using (BrivoLor game = StartToMainMenu(null))
                {
                    Assert.Equal("Tester", game.player_name);
                    SignedInGamer.SignOut(PlayerIndex.One);
                    // The name changes at once, before any frame runs. Returning to the title
                    // takes up to 10 frames.
                    Assert.Equal("Fireball", game.player_name);
                    Assert.True(Play.Until(game, () => game.game_state == GameState.GS_START && game.sub_state == 1, 10));
                    Assert.Equal("Press Start", game.ui_manager[1].ui_element[game.start_ui].display_string);
                }
            }
            finally
            {
                // Signs out again in case an assertion failed before the sign-out above.
                SignedInGamer.SignOut(PlayerIndex.One);
            }
        }

        [Fact]
        public void XOnTheTrialMainMenuSaysProfileCannotBuyGamesWithoutPurchasePrivilege()
        {
            // Trial mode stays on (the default), and only the purchase privilege is removed, so X
            // on the main menu shows the refusal in ui_manager[2].
            SignedInGamer.SignIn(PlayerIndex.One, "Child", false).Privileges.AllowPurchaseContent = false;
            try
            {
                using (BrivoLor game = StartToMainMenu(null))
                {
                    Step(game, "X", () => Shows(game.ui_manager[2], "PROFILE CANNOT BUY GAMES"));
                }
            }
            finally
            {
                SignedInGamer.SignOut(PlayerIndex.One);
            }
        }
    }
}
