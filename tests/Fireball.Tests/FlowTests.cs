/*
 * Drives the game's menus and waves with pad presses and checks where it lands, as game_state and
 * sub_state pairs, visible UI elements, stats and flags. The helpers build on each other:
 * ToMainMenu presses Start on the title, ToWaveSelect sets the unlocked wave and presses Start
 * again, and PlayTopWave goes on through difficulty select into a running wave. Where a test needs
 * to skip ahead, it sets game fields directly, such as the kill count or state_timer, then waits
 * for the next state.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;
using static Fireball.GameState;
using static Fireball.UIElementType;

namespace Fireball.Tests
{
    public class FlowTests
    {
        static bool Shows(BrivoLor game, UIElementType type, string text = null, int layer = 1)
        {
            // Only elements that are alive and not fading out count, so a menu that is dying away
            // reads as gone; layer 1 is the default, and the pause test asks for layer 2.
            return game.ui_manager[layer].ui_element.Any(e => e.alive && !e.fade_die && e.type == type && (text == null || e.display_string == text));
        }

        // Presses the controls in turn, leaving a press in progress time to end first
        static void Press(BrivoLor game, params string[] controls)
        {
            // For ("DPadUp", "Start") the script is "wait 0.3\npress DPadUp\nwait 0.3\npress
            // Start".
            Play.Pad(game, "wait 0.3\npress " + string.Join("\nwait 0.3\npress ", controls));
        }

        static void Reach(BrivoLor game, GameState state, int sub_state)
        {
            // The test fails when Play.Until returns false.
            Assert.True(Play.Until(game, () => game.game_state == state && game.sub_state == sub_state));
        }

        static void ToMainMenu(BrivoLor game)
        {
            Press(game, "Start");
            Reach(game, GS_MAIN_MENU, 1);
        }

        static void ToWaveSelect(BrivoLor game, int unlocked)
        {
            ToMainMenu(game);
            // Set after the main menu appears and before the Start that opens wave select.
            game.stats.high_wave_unlocked = unlocked;
            Press(game, "Start");
            Reach(game, GS_WAVES_SELECT, 1);
        }

        // DPadUp from wave 1 wraps past the locked waves to the highest unlocked one; then normal difficulty
        static void PlayTopWave(BrivoLor game, int unlocked)
        {
            ToWaveSelect(game, unlocked);
            Press(game, "DPadUp", "Start");
            Reach(game, GS_DIFFICULTY_SELECT, 1);
            Press(game, "Start");
            Reach(game, GS_GAMEPLAY, 3);
            // With 7 unlocked, the wrap lands on wave 8.
            Assert.Equal(unlocked + 1, game.wave_num);
            Assert.False(game.practice);
            game.player_manager.player[0].alpha = 1f; // skips the spawn-in
        }

        // Ends the 2 s between waves
        static void FinishStage(BrivoLor game, int stage)
        {
            Reach(game, GS_GAMEPLAY, stage);
            // Leaves 0.05 s of the 2 s wait.
            game.state_timer = 1.95f;
        }

        [Fact]
        public void HowToPlayShowsTwoPagesAndExitQuitsTheGame()
        {
            using (BrivoLor game = Play.Start())
            {
                bool exiting = false;
                game.Exiting += (s, e) => exiting = true;
                ToMainMenu(game);
                Press(game, "DPadDown", "DPadDown", "Start");
                Assert.True(Play.Until(game, () => Shows(game, HOW_TO_PLAY)));
                Press(game, "Start");
                // The first Start turns the page; the second leaves how-to-play.
                Assert.True(Play.Until(game, () => game.how_to_play_stage == 1));
                Press(game, "Start");
                Assert.True(Play.Until(game, () => Shows(game, MAIN_MENU)));
                Assert.False(Shows(game, HOW_TO_PLAY));

                Press(game, "DPadUp", "Start");
                // One DPadUp from where the main menu comes back, then Start, must raise Exiting.
                Assert.True(Play.Until(game, () => exiting));
            }
        }

        [Fact]
        public void TrialWavesOfferOnlyUnlockedWavesResizeTheArenaAndStopAfterWaveFour()
        {
            using (BrivoLor game = Play.Start())
            {
                ToWaveSelect(game, 0);
                // With nothing unlocked, DPadDown leaves the choice on wave 1, as checked below.
                Press(game, "DPadDown", "Start");
                Reach(game, GS_DIFFICULTY_SELECT, 1);
                Assert.Equal(1, game.wave_num);
                Press(game, "DPadDown", "Start");
                // DPadDown then Start on difficulty select starts practice, sub_state 8.
                Reach(game, GS_GAMEPLAY, 8);
                Assert.True(game.practice);

                Press(game, "Start", "Start");
                Reach(game, GS_GAMEPLAY, 3);
                Assert.True(Shows(game, LEVEL_UP, "WAVE 1"));

                float width = game.arena_width;
                // Meeting the kill goal ends the wave; FinishStage then cuts the wait before wave
                // 2.
                game.enemies_killed = game.d_kill_goal;
                FinishStage(game, 4);
                Assert.True(Shows(game, LEVEL_UP, "WAVE 2"));
                Reach(game, GS_GAMEPLAY, 3);
                Assert.Equal(2, game.wave_num);
                // Clearing wave 1 raised high_wave_unlocked from 0 to 1.
                Assert.Equal(1, game.stats.high_wave_unlocked);
                Assert.NotEqual(width, game.arena_width);

                // Jumping to wave 4 reaches the trial limit without playing waves 2 and 3.
                game.wave_num = 4;
                game.enemies_killed = game.d_kill_goal;
                Reach(game, GS_GAMEPLAY, 6);
                Assert.True(game.finished);
                Assert.True(Shows(game, LEVEL_UP, "TRIAL OVER!"));
            }
        }

        [Fact]
        public void FullGameFinishingWaveEightPlaysTheCredits()
        {
            // Trial mode is off only for this test and is set back on in finally, so later tests
            // see it on even if this one fails.
            Guide.SimulateTrialMode = false;
            try
            {
                using (BrivoLor game = Play.Start())
                {
                    PlayTopWave(game, 7);
                    Assert.True(Shows(game, LEVEL_UP, "WAVE 8"));
                    game.enemies_killed = game.d_kill_goal;
                    FinishStage(game, 6);
                    // Waits with the longer limit of 20 for sub_state 7 with pause_state 2; Start
                    // then leads to the ending.
                    Assert.True(Play.Until(game, () => game.sub_state == 7 && game.pause_state == 2, 20));
                    Press(game, "Start");
                    Assert.True(Play.Until(game, () => game.game_state == GS_ENDING && Shows(game, CREDIT_TITLE, "Fireball")));
                }
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void StartPausesAndResumesTheWave()
        {
            using (BrivoLor game = Play.Start())
            {
                PlayTopWave(game, 1);
                Press(game, "Start");
                Assert.True(Play.Until(game, () => game.paused && game.pause_state == 2));
                // The pause menu is on UI layer 2, not the default 1.
                Assert.True(Shows(game, PAUSE_MENU, null, 2));
                Press(game, "Start");
                Assert.True(Play.Until(game, () => !game.paused));
                // Resuming returns to the running wave, sub_state 3.
                Assert.Equal(3, game.sub_state);
            }
        }

        [Fact]
        public void TrialChallengeOffersOnlyTheFirstAndSpeedsUpUntilComplete()
        {
            using (BrivoLor game = Play.Start())
            {
                ToMainMenu(game);
                game.stats.high_wave_unlocked = 1;
                Press(game, "DPadDown", "Start");
                Reach(game, GS_CHALLENGE_SELECT, 1);
                // No challenge past the first is unlocked, so the DPadDown below still starts
                // challenge 0.
                Assert.Equal(0, game.stats.high_challenge_unlocked);
                Press(game, "DPadDown", "Start");
                Reach(game, GS_GAMEPLAY, 3);
                Assert.True(Shows(game, LEVEL_UP, game.GetChallengeName(0)));

                float move = game.d_swarm_move;
                // With a third of CHALLENGE_TIME on the timer, one frame must lift c_speed above
                // 0.6 and speed up the swarms.
                game.c_timer = BrivoLor.CHALLENGE_TIME / 3;
                Play.Frames(game, 1);
                Assert.True(game.c_speed > 0.6f);
                Assert.True(game.d_swarm_move > move);

                // Nearly out of time: the challenge ends as complete, sub_state 6.
                game.c_timer = 0.01f;
                Reach(game, GS_GAMEPLAY, 6);
                Assert.True(game.finished);
                Assert.True(Shows(game, LEVEL_UP, "COMPLETE!"));
            }
        }

        [Fact]
        public void PlayerDeathVibratesThePadAndShakesTheCamera()
        {
            using (BrivoLor game = Play.Start())
            {
                PlayTopWave(game, 1);
                Player player = game.player_manager.player[0];
                Assert.Equal(0f, player.vibr_right);
                Assert.Equal(Vector2.Zero, game.camera.shake);

                // Clearing damage_timer lets the hit count at once.
                player.damage_timer = 0f;
                player.ApplyDamage(player.position, Vector2.UnitX, false);
                Play.Frames(game, 1);
                // One hit moves the wave to sub_state 5 within a frame, with pad vibration and
                // camera shake started.
                Assert.Equal(5, game.sub_state);
                Assert.True(player.vibr_right > 0f);
                Assert.True(game.camera.shake.Length() > 0f);
            }
        }
    }
}
