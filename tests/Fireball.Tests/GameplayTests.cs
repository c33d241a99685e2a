/*
 * Puts the game straight into wave 1 by setting its state fields, calms the arena, then places
 * bombs and swarms by hand near the player to check kills, score, combos, power-ups, the local
 * leaderboard and the item pool. Calm changes the running wave's settings and destroys every enemy
 * present, so it follows Enter and comes before any Create.
 */
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;

namespace Fireball.Tests
{
    public class GameplayTests
    {
        // Start on the title (names the player), then straight into wave 1, normal
        static void Enter(BrivoLor game)
        {
            Play.Pad(game, "press Start");
            game.challenge = -1;
            game.wave_num = 1;
            game.showed_how_to_play = true;
            game.stats.high_wave_unlocked = 1;
            // Setting next_game_state with sub_state 0 starts gameplay from its first stage; the
            // wait below ends at sub_state 3, the running wave.
            game.next_game_state = GameState.GS_GAMEPLAY;
            game.sub_state = 0;
            Assert.True(Play.Until(game, () => game.sub_state == 3, 20));
        }

        // no spawner, still swarms, an empty arena and no spawn invincibility
        static Player Calm(BrivoLor game)
        {
            game.d_spawn_swarm = game.d_spawn_bomb = -1f;
            game.d_swarm_move = 0f;
            game.enemy_manager.DestroyAll();
            Play.Frames(game, 1);
            Player p = game.player_manager.player[0];
            p.alpha = 1f;
            p.damage_timer = 0f;
            return p;
        }

        static int Create(BrivoLor game, Vector2 pos, EnemyType type)
        {
            int e = game.enemy_manager.CreateEnemy(pos, 0f, type);
            // CreateEnemy returns an index, and -1 means no enemy was made; asserting here stops a
            // test running on with fewer enemies than it placed.
            Assert.True(e > -1);
            return e;
        }

        [Fact]
        public void WaveSpawnsEnemiesAndANearbyBombExplodesAndScores()
        {
            using (BrivoLor game = Play.Start())
            {
                Enter(game);
                // Waiting for the wave's own spawns shows spawning works before Calm removes them.
                Assert.True(Play.Until(game, () => game.enemy_manager.num_enemies > 0, 200));
                Player p = Calm(game);

                Enemy bomb = game.enemy_manager.enemy[Create(game, p.position + new Vector2(80f, 0f), EnemyType.BOMB)];
                // Five swarms in a column 30 apart, from y -60 to +60, 230 to the right of the
                // player.
                for (int i = 0; i < 5; i++)
                    Create(game, p.position + new Vector2(230f, -60f + i * 30f), EnemyType.SWARM);
                Assert.True(Play.Until(game, () => bomb.dying, 40));
                Assert.True(p.alive);
                Assert.Equal(5, game.enemies_killed);
                Assert.Equal(5, game.combo_biggest);
                // 150 = 5 kills * 3 * 10; the chain test gets three times this with multiplier 3.
                Assert.Equal(5L * 3 * 10, game.score_total);
                // Each kill left one SPARK item.
                Assert.Equal(5, game.item_manager.item.Count(it => it.alive && it.type == ItemType.SPARK));
            }
        }

        [Fact]
        public void LostGameIsRankedOnTheLocalBoardAndReadBackByLoadSBData()
        {
            using (BrivoLor game = Play.Start())
            {
                Enter(game);
                Player p = Calm(game);
                // One entry above and one below the coming score, so the lost game must rank
                // second.
                game.stats.AddLocalScore(900000L, 80, "Best", 0);
                game.stats.AddLocalScore(5L, 1, "Worst", 0);
                game.AddScore(1234);
                game.AddCombo(7);

                // A swarm 20 units away kills the player, reaching sub_state 5 within Until's
                // limit of 3.
                Create(game, p.position + new Vector2(20f, 0f), EnemyType.SWARM);
                Assert.True(Play.Until(game, () => game.sub_state == 5, 3));
                Assert.Equal(1234L, game.stats.lifetime_score);

                game.LoadSBData(0, 0);
                // The lost game is ranked as Fireball between the two added entries; the fourth
                // slot is empty, with name "" and zeros.
                Assert.Equal(new[] { "Best", "Fireball", "Worst", "" }, game.sb_names.Take(4));
                Assert.Equal(new[] { 900000L, 1234L, 5L, 0L }, game.sb_scores.Take(4));
                Assert.Equal(new[] { 80, 7, 1, 0 }, game.sb_combos.Take(4));
                // Three filled entries, so the worst rank is 3.
                Assert.Equal(3, game.stats.GetWorstScoreRank(0));
            }
        }

        [Fact]
        public void BombChainRaisesTheMultiplierForScoreAndComboMeter()
        {
            using (BrivoLor game = Play.Start())
            {
                Enter(game);
                Player p = Calm(game);
                // Bombs 200 apart at 80, 280 and 480; the swarms at 600 sit 120 past the last one.
                Enemy[] bombs = new[] { 80f, 280f, 480f }.Select(x => game.enemy_manager.enemy[Create(game, p.position + new Vector2(x, 0f), EnemyType.BOMB)]).ToArray();
                for (int i = 0; i < 5; i++)
                    Create(game, p.position + new Vector2(600f, -60f + i * 30f), EnemyType.SWARM);
                Play.Frames(game, 1);
                // Setting detonate on the first bomb starts the chain; the swarms are near the
                // third bomb only, whose bomb_multiplier must reach 3.
                bombs[0].detonate = 1f;
                Assert.True(Play.Until(game, () => bombs[2].dying, 5));

                Assert.Equal(3, bombs[2].bomb_multiplier);
                Assert.Equal(5, game.enemies_killed);
                // 450 = the 150 of a single bomb times the multiplier 3.
                Assert.Equal(5L * 3 * 10 * 3, game.score_total);
                // A live combo meter on layer 0 must have tex_index 3 and total 5, matching the
                // multiplier and the kills.
                Assert.Contains(game.ui_manager[0].ui_element, u => u.alive && u.type == UIElementType.COMBO_METER && u.tex_index == 3 && u.total == 5);
            }
        }

        [Fact]
        public void NovaAppearsForAFiftyKillComboButNotFortyNine()
        {
            using (BrivoLor game = Play.Start())
            {
                Enter(game);
                Player p = Calm(game);
                foreach (int n in new[] { 49, 50 })
                {
                    // The two groups go on opposite sides, 400 away, so the second bomb is far
                    // from where the first group died.
                    Vector2 at = p.position + new Vector2(n == 49 ? 400f : -400f, 0f);
                    Enemy bomb = game.enemy_manager.enemy[Create(game, at, EnemyType.BOMB)];
                    for (int i = 0; i < n; i++)
                        Create(game, at + new Vector2(-135f + (i % 10) * 30f, -60f + (i / 10) * 30f), EnemyType.SWARM);
                    Play.Frames(game, 1);
                    bomb.detonate = 1f;
                    Play.Frames(game, 1);
                    Assert.Equal(n, game.combo_biggest);
                    // combo_biggest moves from 49 to 50, and a SUPERSPARK exists only after the 50
                    // combo.
                    Assert.Equal(n == 50 ? 1 : 0, game.item_manager.CurrentPowerups(ItemType.SUPERSPARK));
                }
            }
        }

        [Fact]
        public void FullItemPoolWithNoSparkTakesTheNextSlotInsteadOfHanging()
        {
            using (BrivoLor game = Play.Start())
            {
                ItemManager items = game.item_manager;
                items.DestroyAllClear();
                // Filling runs on a background thread and the test waits 5000 ms, so a hang in
                // CreateItem fails the assert instead of blocking the run, and the thread does not
                // keep the process alive.
                Thread fill = new Thread(() =>
                {
                    // MAX_ITEMS + 1 SUPERSPARKs, one more than the pool holds, and no SPARK among
                    // them.
                    for (int i = 0; i <= ItemManager.MAX_ITEMS; i++)
                        items.CreateItem(BrivoLor.ARENA_CENTER, ItemType.SUPERSPARK);
                }) { IsBackground = true };
                fill.Start();
                Assert.True(fill.Join(5000));
                // After the overflow num_items must read MAX_ITEMS - 1.
                Assert.Equal(ItemManager.MAX_ITEMS - 1, items.num_items);
            }
        }
    }
}
