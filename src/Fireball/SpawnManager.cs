/*
 * Configures and drives enemy spawning for the BrivoLor instance held in game. SpawnLevel picks a
 * campaign level or challenge, and that setup method writes spawn intervals, movement multipliers
 * and counts into fields of game. It then calls SetLevelSize, which builds the arena and camera,
 * derives challenge values, seeds the five spawn timers, shortens them and applies practice
 * scaling. Update then counts each timer down by 1/60 per call during gameplay; when one runs out
 * while its interval is positive, it reseeds that timer and spawns that kind. SetNextLevelSize and
 * NewLevelSize only record previous and next arena and camera values.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Fireball
{
    /// <summary>
    /// Keeps no arena state of its own. Every setting it reads or writes lives on game, so the
    /// setup methods, Update and the Spawn methods share data only through those fields, the five
    /// timers and group_size.
    /// </summary>
    public class SpawnManager
    {
        public BrivoLor game;
        /// <summary>
        /// Kept between 1 and 3. Update lowers it by 0.25 per 60 calls down to 1,
        /// IncreaseSpawnAccelerator raises it up to 3, and SpawnLevel resets it to 1. Falling from
        /// 3 back to 1 takes 480 Update calls.
        /// </summary>
        public float spawn_acc;
        /// <summary>
        /// One countdown per spawn kind, each reseeded from its matching d_spawn_* interval by a
        /// SetNew*Time method. A timer whose interval is not positive keeps falling but never
        /// triggers a spawn.
        /// </summary>
        public float enemy_timer, shell_timer, hunter_timer, blackhole_timer, bomb_timer;
        /// <summary>
        /// Size of the next swarm group. SpawnLevel sets it to d_swarm_min_spawn, and it grows by
        /// one per group up to d_swarm_max_spawn.
        /// </summary>
        public int group_size;

        /// <summary>
        /// Timers start at zero here and only get real values once SetLevelSize runs through a
        /// level or challenge setup.
        /// </summary>
        public SpawnManager(BrivoLor g)
        {
            game = g;
            spawn_acc = 1;
        }

        /// <summary>
        /// Challenge setups write paired _min and _max values instead of the single live d_ fields.
        /// SetLevelSize calls ScaleChallenge(0) because game.challenge is not -1, and that turns
        /// each pair into its live value. Pairs set to -1, as for hunters and shells here, mark
        /// kinds that Update is meant to skip, since it only spawns a kind while its interval is
        /// above zero.
        /// </summary>
        public void ChallengeProximity()
        {
            game.d_spawn_swarm_min = 1.75f;
            game.d_spawn_swarm_max = .85f;
            game.d_spawn_bomb_min = 4.5f;
            game.d_spawn_bomb_max = 4.5f;
            game.d_spawn_hunter_min = -1;
            game.d_spawn_hunter_max = -1;
            game.d_spawn_shell_min = -1;
            game.d_spawn_shell_max = -1;
            game.d_spawn_blackhole_min = 100;
            game.d_spawn_blackhole_max = 60;
            game.d_max_non_bombs = 295;
            game.d_swarm_min_spawn = 15;
            game.d_swarm_max_spawn = 30;
            game.d_shell_spawns = 6;
            
            game.d_swarm_move_min = 1.25f;
            game.d_swarm_move_max = 2.2f;
            game.d_hunter_move_min = 1f;
            game.d_hunter_move_max = 1f;
            game.d_shell_move_min = 1f;
            game.d_shell_move_max = 1f;
            game.d_player_move_min = 1.15f;
            game.d_player_move_max = 1.7f;
            game.d_player_acc_min = 1.15f;
            game.d_player_acc_max = 1.75f;

            game.d_kill_goal = 999999;

            // Half-extents 900 by 660 become an 1800 by 1320 arena with corner 150 and zoom .715.
            // This call must come after the pairs above, because it derives the live values and
            // seeds the timers from them.
            SetLevelSize(900, 660, 150, .715f);
        }
        /// <summary>
        /// Same pattern as ChallengeProximity, with shells enabled and hunters and blackholes set
        /// to -1.
        /// </summary>
        public void ChallengeWithin()
        {
            game.d_spawn_swarm_min = 6f;
            game.d_spawn_swarm_max = 4f;
            game.d_spawn_bomb_min = 2.25f;
            game.d_spawn_bomb_max = 2.25f;
            game.d_spawn_hunter_min = -1;
            game.d_spawn_hunter_max = -1;
            game.d_spawn_shell_min = .8f;
            game.d_spawn_shell_max = .35f;
            game.d_spawn_blackhole_min = -1;
            game.d_spawn_blackhole_max = -1;
            game.d_max_non_bombs = 260;
            game.d_swarm_min_spawn = 5;
            game.d_swarm_max_spawn = 10;
            game.d_shell_spawns = 6;

            game.d_swarm_move_min = 1.2f;
            game.d_swarm_move_max = 1.7f;
            game.d_hunter_move_min = 1f;
            game.d_hunter_move_max = 1f;
            game.d_shell_move_min = 1.8f;
            game.d_shell_move_max = 3f;
            game.d_player_move_min = .9f;
            game.d_player_move_max = 1.3f;
            game.d_player_acc_min = .9f;
            game.d_player_acc_max = 1.3f;

            game.d_kill_goal = 999999;

            // Builds a 1900 by 2000 arena.
            SetLevelSize(950, 1000, 150, .6f);
        }
        /// <summary>
        /// Hunters get the shortest positive intervals here (.4 and .35), while the swarm and
        /// hunter movement pairs stay below 1.
        /// </summary>
        public void ChallengeSurvivor()
        {
            game.d_spawn_swarm_min = 4.5f;
            game.d_spawn_swarm_max = 3.5f;
            game.d_spawn_bomb_min = 6f;
            game.d_spawn_bomb_max = 6f;
            game.d_spawn_hunter_min = .4f;
            game.d_spawn_hunter_max = .35f;
            game.d_spawn_shell_min = -1;
            game.d_spawn_shell_max = -1;
            game.d_spawn_blackhole_min = -1;
            game.d_spawn_blackhole_max = -1;
            game.d_max_non_bombs = 280;
            game.d_swarm_min_spawn = 5;
            game.d_swarm_max_spawn = 10;
            game.d_shell_spawns = 6;

            game.d_swarm_move_min = .5f;
            game.d_swarm_move_max = .7f;
            game.d_hunter_move_min = .6f;
            game.d_hunter_move_max = .9f;
            game.d_shell_move_min = 1f;
            game.d_shell_move_max = 1f;
            game.d_player_move_min = .95f;
            game.d_player_move_max = 1.15f;
            game.d_player_acc_min = .95f;
            game.d_player_acc_max = 1.15f;


            game.d_kill_goal = 999999;

            SetLevelSize(1050, 800, 150, .71f);
        }
        /// <summary>
        /// Only swarms and bombs have positive intervals, and the swarm pair goes as low as .25.
        /// </summary>
        public void ChallengeFlurry()
        {
            game.d_spawn_swarm_min = .75f;
            game.d_spawn_swarm_max = .25f;
            game.d_spawn_bomb_min = 3f;
            game.d_spawn_bomb_max = 3f;
            game.d_spawn_hunter_min = -1;
            game.d_spawn_hunter_max = -1;
            game.d_spawn_shell_min = -1;
            game.d_spawn_shell_max = -1;
            game.d_spawn_blackhole_min = -1;
            game.d_spawn_blackhole_max = -1;
            game.d_max_non_bombs = 290;
            game.d_swarm_min_spawn = 5;
            game.d_swarm_max_spawn = 10;
            game.d_shell_spawns = 6;

            game.d_swarm_move_min = 1.7f;
            game.d_swarm_move_max = 2.5f;
            game.d_hunter_move_min = 1f;
            game.d_hunter_move_max = 1f;
            game.d_shell_move_min = 1f;
            game.d_shell_move_max = 1f;
            game.d_player_move_min = 1.4f;
            game.d_player_move_max = 1.7f;
            game.d_player_acc_min = 1.45f;
            game.d_player_acc_max = 1.8f;

            game.d_kill_goal = 999999;

            // Builds a 3200 by 2000 arena at zoom .5.
            SetLevelSize(1600, 1000, 150, .5f);
        }
        public void ChallengeShellshocked()
        {
            game.d_spawn_swarm_min = 3f;
            game.d_spawn_swarm_max = 2f;
            game.d_spawn_bomb_min = 2.75f;
            game.d_spawn_bomb_max = 2.75f;
            game.d_spawn_hunter_min = -1;
            game.d_spawn_hunter_max = -1;
            game.d_spawn_shell_min = 1.5f;
            game.d_spawn_shell_max = .8f;
            game.d_spawn_blackhole_min = -1;
            game.d_spawn_blackhole_max = -1;
            game.d_max_non_bombs = 270;
            game.d_swarm_min_spawn = 15;
            game.d_swarm_max_spawn = 30;
            game.d_shell_spawns = 6;

            game.d_swarm_move_min = 1.4f;
            game.d_swarm_move_max = 2f;
            game.d_hunter_move_min = 1f;
            game.d_hunter_move_max = 1f;
            game.d_shell_move_min = 1.5f;
            game.d_shell_move_max = 2.5f;
            game.d_player_move_min = 1f;
            game.d_player_move_max = 1.45f;
            game.d_player_acc_min = 1f;
            game.d_player_acc_max = 1.45f;


            game.d_kill_goal = 999999;

            SetLevelSize(1400, 1050, 150, .54f);
        }
        /// <summary>
        /// Swarm, bomb, hunter and shell pairs are all positive; only blackholes are set to -1.
        /// </summary>
        public void ChallengeOverload()
        {
            game.d_spawn_swarm_min = 2f;
            game.d_spawn_swarm_max = 1.2f;
            game.d_spawn_bomb_min = 1.2f;
            game.d_spawn_bomb_max = 1f;
            game.d_spawn_hunter_min = .7f;
            game.d_spawn_hunter_max = .5f;
            game.d_spawn_shell_min = 2f;
            game.d_spawn_shell_max = 1f;
            game.d_spawn_blackhole_min = -1;
            game.d_spawn_blackhole_max = -1;
            game.d_max_non_bombs = 280;
            game.d_swarm_min_spawn = 10;
            game.d_swarm_max_spawn = 25;
            game.d_shell_spawns = 6;

            game.d_swarm_move_min = 1.5f;
            game.d_swarm_move_max = 2f;
            game.d_hunter_move_min = .8f;
            game.d_hunter_move_max = 1f;
            game.d_shell_move_min = 1f;
            game.d_shell_move_max = 1.5f;
            game.d_player_move_min = 1.35f;
            game.d_player_move_max = 1.7f;
            game.d_player_acc_min = 1.35f;
            game.d_player_acc_max = 1.7f;


            game.d_kill_goal = 999999;

            SetLevelSize(1250, 800, 150, .61f);
        }
        /// <summary>
        /// Builds a 3400 by 1320 arena from half-extents 1700 by 660.
        /// </summary>
        public void ChallengeChannel()
        {
            game.d_spawn_swarm_min = 3f;
            game.d_spawn_swarm_max = 1f;
            game.d_spawn_bomb_min = 2.5f;
            game.d_spawn_bomb_max = 2.5f;
            game.d_spawn_hunter_min = 1.5f;
            game.d_spawn_hunter_max = .5f;
            game.d_spawn_shell_min = 2f;
            game.d_spawn_shell_max = 1f;
            game.d_spawn_blackhole_min = -1;
            game.d_spawn_blackhole_max = -1;
            game.d_max_non_bombs = 270;
            game.d_swarm_min_spawn = 5;
            game.d_swarm_max_spawn = 10;
            game.d_shell_spawns = 6;

            game.d_swarm_move_min = 1.6f;
            game.d_swarm_move_max = 2.4f;
            game.d_hunter_move_min = 1.5f;
            game.d_hunter_move_max = 2.5f;
            game.d_shell_move_min = 2f;
            game.d_shell_move_max = 3.5f;
            game.d_player_move_min = 1.25f;
            game.d_player_move_max = 1.55f;
            game.d_player_acc_min = 1.25f;
            game.d_player_acc_max = 1.55f;


            game.d_kill_goal = 999999;

            SetLevelSize(1700, 660, 150, .58f);
        }
        /// <summary>
        /// The hunter pair is negative at both ends (-.9 and -.4) rather than the -1 used
        /// elsewhere, and blackholes use 60 and 30.
        /// </summary>
        public void ChallengePinnacle()
        {
            game.d_spawn_swarm_min = 3f;
            game.d_spawn_swarm_max = 1.25f;
            game.d_spawn_bomb_min = 3f;
            game.d_spawn_bomb_max = 2.75f;
            game.d_spawn_hunter_min = -.9f;
            game.d_spawn_hunter_max = -.4f;
            game.d_spawn_shell_min = 1.5f;
            game.d_spawn_shell_max = .5f;
            game.d_spawn_blackhole_min = 60f;
            game.d_spawn_blackhole_max = 30f;
            game.d_max_non_bombs = 290;
            game.d_swarm_min_spawn = 10;
            game.d_swarm_max_spawn = 20;
            game.d_shell_spawns = 6;

            game.d_swarm_move_min = 1.7f;
            game.d_swarm_move_max = 3.2f;
            game.d_hunter_move_min = 1.5f;
            game.d_hunter_move_max = 3f;
            game.d_shell_move_min = 1.8f;
            game.d_shell_move_max = 3.8f;
            game.d_player_move_min = 1.2f;
            game.d_player_move_max = 1.9f;
            game.d_player_acc_min = 1.2f;
            game.d_player_acc_max = 2f;

            game.d_kill_goal = 999999;

            SetLevelSize(1300, 900, 150, .55f);
        }

        /// <summary>
        /// The SZ methods only stage the next arena through NewLevelSize and touch no spawn
        /// settings. Each passes the same numbers as its level's SetLevelSize call, so the staged
        /// size matches the arena that level later builds.
        /// </summary>
        public void Level01SZ()
        {
            NewLevelSize(920, 690, 150, .76f);
        }
        /// <summary>
        /// Campaign levels set the live d_ values directly, so SetLevelSize skips ScaleChallenge
        /// for them. Here hunters, shells and blackholes are -1, which leaves swarms every 2.25 to
        /// 2.8125 and bombs every 1.5 to 1.875.
        /// </summary>
        public void Level01()
        {
            game.d_spawn_swarm = 2.25f;
            game.d_spawn_bomb = 1.5f;
            game.d_spawn_hunter = -1f;
            game.d_spawn_shell = -1f;
            game.d_spawn_blackhole = -1f;
            game.d_max_non_bombs = 150;
            game.d_swarm_min_spawn = 5;
            game.d_swarm_max_spawn = 15;
            game.d_shell_spawns = 10;
            game.d_swarm_move = 1.1f;
            game.d_hunter_move = 1f;
            game.d_shell_move = 1f;
            game.d_player_move = 1f;
            game.d_player_acc = 1f;
            game.d_kill_goal = 150;
            // 920 by 690 doubles to an 1840 by 1380 arena.
            SetLevelSize(920, 690, 150, .76f);
        }
        public void Level02SZ()
        {
            NewLevelSize(1000, 750, 150, .7f);
        }
        public void Level02()
        {
            game.d_spawn_swarm = 2.25f;
            game.d_spawn_bomb = 2.5f;
            game.d_spawn_hunter = -1f;
            game.d_spawn_shell = -1f;
            game.d_spawn_blackhole = -1f;
            game.d_max_non_bombs = 170;
            game.d_swarm_min_spawn = 10;
            game.d_swarm_max_spawn = 20;
            game.d_shell_spawns = 10;
            game.d_swarm_move = 1.3f;
            game.d_hunter_move = 1f;
            game.d_shell_move = 1f;
            game.d_player_move = 1.05f;
            game.d_player_acc = 1.05f;
            game.d_kill_goal = 250;
            SetLevelSize(1000, 750, 150, .7f);
        }
        public void Level03SZ()
        {
            NewLevelSize(1040, 780, 150, .66f);
        }
        /// <summary>
        /// First campaign level with hunters, at an interval of 1, paired with a short swarm
        /// interval of 1.
        /// </summary>
        public void Level03()
        {
            game.d_spawn_swarm = 1f;
            game.d_spawn_bomb = 2.25f;
            game.d_spawn_hunter = 1f;
            game.d_spawn_shell = -1f;
            game.d_spawn_blackhole = -1f;
            game.d_max_non_bombs = 200;
            game.d_swarm_min_spawn = 5;
            game.d_swarm_max_spawn = 10;
            game.d_swarm_move = 1.3f;
            game.d_hunter_move = 1.2f;
            game.d_shell_spawns = 6;
            game.d_shell_move = 1f;
            game.d_player_move = 1.15f;
            game.d_player_acc = 1.15f;
            game.d_kill_goal = 300;
            SetLevelSize(1040, 780, 150, .66f);
        }
        public void Level04SZ()
        {
            NewLevelSize(1080, 810, 150, .63f);
        }
        /// <summary>
        /// Shells appear here at 1.6 instead of hunters, moving at 1.5.
        /// </summary>
        public void Level04()
        {
            game.d_spawn_swarm = 1.75f;
            game.d_spawn_bomb = 2.5f;
            game.d_spawn_hunter = -1f;
            game.d_spawn_shell = 1.6f;
            game.d_spawn_blackhole = -1f;
            game.d_max_non_bombs = 220;
            game.d_swarm_min_spawn = 10;
            game.d_swarm_max_spawn = 20;
            game.d_swarm_move = 1.4f;
            game.d_hunter_move = 1f;
            game.d_shell_spawns = 6;
            game.d_shell_move = 1.5f;
            game.d_player_move = 1.2f;
            game.d_player_acc = 1.2f;
            game.d_kill_goal = 400;

            SetLevelSize(1080, 810, 150, .63f);
        }
        public void Level05SZ()
        {
            NewLevelSize(1200, 820, 150, .6f);
        }
        /// <summary>
        /// The swarm interval of .75 is the shortest among the campaign levels, with groups growing
        /// from 5 to 12.
        /// </summary>
        public void Level05()
        {
            game.d_spawn_swarm = .75f;
            game.d_spawn_bomb = 2.5f;
            game.d_spawn_hunter = -1f;
            game.d_spawn_shell = -1f;
            game.d_spawn_blackhole = -1f;
            game.d_max_non_bombs = 240;
            game.d_swarm_min_spawn = 5;
            game.d_swarm_max_spawn = 12;
            game.d_shell_spawns = 6;
            game.d_swarm_move = 1.6f;
            game.d_hunter_move = 1f;
            game.d_shell_move = 1f;
            game.d_player_move = 1.3f;
            game.d_player_acc = 1.3f;
            game.d_kill_goal = 600;

            SetLevelSize(1200, 820, 150, .6f);
        }
        public void Level06SZ()
        {
            NewLevelSize(1200, 900, 150, .58f);
        }
        /// <summary>
        /// Blackholes first appear here. A 35 interval seeds 35 to 43.75, which ReduceTimes cuts to
        /// 8.75 to 21.875 for the first one.
        /// </summary>
        public void Level06()
        {
            game.d_spawn_swarm = 2.2f;
            game.d_spawn_bomb = 2.5f;
            game.d_spawn_hunter = 1f;
            game.d_spawn_shell = -1f;
            game.d_spawn_blackhole = 35f;
            game.d_max_non_bombs = 260;
            game.d_swarm_min_spawn = 20;
            game.d_swarm_max_spawn = 30;
            game.d_swarm_move = 1.7f;
            game.d_hunter_move = 1.8f;
            game.d_shell_spawns = 6;
            game.d_shell_move = 1.5f;
            game.d_player_move = 1.35f;
            game.d_player_acc = 1.35f;
            game.d_kill_goal = 750;

            SetLevelSize(1200, 900, 150, .58f);
        }


        public void Level07SZ()
        {
            NewLevelSize(1350, 1000, 150, .54f);
        }
        /// <summary>
        /// Swarm groups of 25 to 35 arrive every 3 to 3.75, with hunters and shells both active.
        /// </summary>
        public void Level07()
        {
            game.d_spawn_swarm = 3f;
            game.d_spawn_bomb = 2.5f;
            game.d_spawn_hunter = 2f;
            game.d_spawn_shell = 4f;
            game.d_spawn_blackhole = -1f;
            game.d_max_non_bombs = 270;
            game.d_swarm_min_spawn = 25;
            game.d_swarm_max_spawn = 35;
            game.d_swarm_move = 1.9f;
            game.d_hunter_move = 1.5f;
            game.d_shell_spawns = 6;
            game.d_shell_move = 1.7f;
            game.d_player_move = 1.4f;
            game.d_player_acc = 1.45f;
            game.d_kill_goal = 1000;

            SetLevelSize(1350, 1000, 150, .54f);
        }
        public void Level08SZ()
        {
            NewLevelSize(1550, 1000, 150, .515f);
        }
        /// <summary>
        /// All five kinds have positive intervals here. SetNextLevelSize also stages this level's
        /// size for wave 9.
        /// </summary>
        public void Level08()
        {
            game.d_spawn_swarm = 1.75f;
            game.d_spawn_bomb = 2.5f;
            game.d_spawn_hunter = 1.5f;
            game.d_spawn_shell = 3f;
            game.d_spawn_blackhole = 25;
            game.d_max_non_bombs = 280;
            game.d_swarm_min_spawn = 20;
            game.d_swarm_max_spawn = 30;
            game.d_swarm_move = 2.0f;
            game.d_hunter_move = 1.6f;
            game.d_shell_spawns = 6;
            game.d_shell_move = 2.0f;
            game.d_player_move = 1.5f;
            game.d_player_acc = 1.55f;
            game.d_kill_goal = 2000;

            SetLevelSize(1550, 1000, 150, .515f);
        }
        /// <summary>
        /// Does nothing outside the GAMEPLAY sub-state, so timers and spawn_acc hold still during
        /// other sub-states.
        /// </summary>
        public void Update()
        {
            if (game.sub_state == (int)GameSubState.GAMEPLAY)
            {
                // Decays by 0.25 per 60 calls and never drops below 1.
                spawn_acc = Math.Max(1, spawn_acc - (1f / 60f) * 0.25f);

                // Each call counts down 1/60, so a 2.25 interval elapses after 135 calls.
                enemy_timer -= 1f / 60f;
                // The interval is checked first, so a kind whose d_spawn_swarm is not positive
                // never spawns even though its timer keeps dropping.
                if (game.d_spawn_swarm > 0 && enemy_timer <= 0)
                {
                    // Reseeding sets a fresh value rather than adding to the timer, so any time
                    // past zero is dropped.
                    SetNewEnemyTime();
                    SpawnEnemyGroup();
                    // Growth comes after the spawn, so the first group uses d_swarm_min_spawn.
                    // With 5 and 10, groups go 5, 6, 7, 8, 9, 10, 10.
                    group_size = Math.Min(group_size + 1, game.d_swarm_max_spawn);
                }

                // Shell, hunter, blackhole and bomb follow the same check, reseed and spawn
                // pattern on their own timers. At most one of each kind spawns per call.
                shell_timer -= 1f / 60f;
                if (game.d_spawn_shell > 0 && shell_timer <= 0)
                {
                    SetNewShellTime();
                    SpawnShell();
                }

                hunter_timer -= 1f / 60f;
                if (game.d_spawn_hunter > 0 && hunter_timer <= 0)
                {
                    SetNewHunterTime();
                    SpawnHunter();
                }

                blackhole_timer -= 1f / 60f;
                if (game.d_spawn_blackhole > 0 && blackhole_timer <= 0)
                {
                    SetNewBlackholeTime();
                    SpawnBlackhole();
                }

                bomb_timer -= 1f / 60f;
                if (game.d_spawn_bomb > 0 && bomb_timer <= 0)
                {
                    SetNewBombTime();
                    SpawnBomb();
                }
            }
        }
        /// <summary>
        /// Adds inc and caps the result at 3. A negative inc is not floored here; only Update's
        /// decay floor of 1 catches it later.
        /// </summary>
        public void IncreaseSpawnAccelerator(float inc)
        {
            spawn_acc = Math.Min(3, spawn_acc + inc);
        }
        /// <summary>
        /// All enemies share one point from game.RandomCorner(500). Each is pushed off in a random
        /// direction by 2 to 5 times group_size, so a group of 10 lands 20 to 50 units out.
        /// </summary>
        public void SpawnEnemyGroup()
        {
            Vector2 pos = game.RandomCorner(500);
            Vector2 jitter = Vector2.Zero;
            // With a group_size of zero no enemies are created, but the background burst below
            // still plays.
            for (int i = 0; i < group_size; i++)
            {
                jitter = game.RandomUnitVector() * game.RandomRange(group_size * 2f, group_size * 5f);
                game.enemy_manager.CreateEnemy(pos + jitter, 0.0f, EnemyType.SWARM);
            }
            // Intensity grows with group size: 5 gives 0.3125 and 30 gives 0.625, and the upper
            // bound is 0.1 higher.
            float inten = 0.25f + group_size * 0.0125f;
            game.particle_manager[(int)ParticleType.BG_CIRCLE].CreateBGExplosion(pos, game.C_blue3, game.C_blue4, inten, inten + 0.1f, 1.2f, 1.5f, 0.35f);
        }
        public void SpawnBlackhole()
        {
            // Passes 1.5 times the arena corner, so a corner of 150 gives 225. The blackhole is
            // created through item_manager, not enemy_manager.
            Vector2 pos = game.RandomArenaPosition(game.arena_corner * 1.5f, 500);
            game.item_manager.CreateItem(pos, ItemType.BLACKHOLE);
        }
        public void SpawnShell()
        {
            Vector2 pos = game.RandomArenaPosition(game.arena_corner, 400);
            // Shells, bombs and hunters all get a random heading from 0 to 2π, while swarm enemies
            // get 0.
            game.enemy_manager.CreateEnemy(pos, game.RandomRange(0, MathHelper.TwoPi), EnemyType.SHELL);
        }
        public void SpawnBomb()
        {
            // Bombs and hunters both use the center-biased picker, with bias .4 and spacing 350
            // here, and .15 and 400 for hunters.
            Vector2 pos = game.RandomArenaPositionCenterBiased(game.arena_corner, 350, .4f);
            game.enemy_manager.CreateEnemy(pos, game.RandomRange(0, MathHelper.TwoPi), EnemyType.BOMB);
        }
        public void SpawnHunter()
        {
            Vector2 pos = game.RandomArenaPositionCenterBiased(game.arena_corner, 400, .15f);
            game.enemy_manager.CreateEnemy(pos, game.RandomRange(0, MathHelper.TwoPi), EnemyType.HUNTER);
        }
        public void SetNewEnemyTime()
        {
            // Each SetNew*Time picks a value between the interval and 1.25 times it, so 2.5 gives
            // 2.5 to 3.125. For a -1 interval both bounds are negative, and Update ignores that
            // timer because it checks the interval first.
            enemy_timer = game.RandomRange(game.d_spawn_swarm, game.d_spawn_swarm * 1.25f);
        }
        public void SetNewShellTime()
        {
            shell_timer = game.RandomRange(game.d_spawn_shell, game.d_spawn_shell * 1.25f);
        }
        public void SetNewHunterTime()
        {
            hunter_timer = game.RandomRange(game.d_spawn_hunter, game.d_spawn_hunter * 1.25f);
        }
        public void SetNewBlackholeTime()
        {
            blackhole_timer = game.RandomRange(game.d_spawn_blackhole, game.d_spawn_blackhole * 1.25f);
        }
        public void SetNewBombTime()
        {
            bomb_timer = game.RandomRange(game.d_spawn_bomb, game.d_spawn_bomb * 1.25f);
        }
        /// <summary>
        /// A game.challenge of -1 selects a campaign level by wave_num, and other values pick a
        /// challenge setup. Waves outside 1 to 8 and challenge numbers outside 0 to 4 match no case
        /// and leave earlier settings in place, but spawn_acc and group_size are still reset below.
        /// </summary>
        public void SpawnLevel()
        {
            if (game.challenge == -1)
            {
                switch (game.wave_num)
                {
                    case 1: Level01(); break;
                    case 2: Level02(); break;
                    case 3: Level03(); break;
                    case 4: Level04(); break;
                    case 5: Level05(); break;
                    case 6: Level06(); break;
                    case 7: Level07(); break;
                    case 8: Level08(); break;
                }
            }
            else
            {
                switch (game.challenge)
                {
                    case 0: ChallengeFlurry(); break;
                    case 1: ChallengeOverload(); break;
                    case 2: ChallengeSurvivor(); break;
                    case 3: ChallengePinnacle(); break;
                    case 4: ChallengeProximity(); break;
                }
                game.c_timer = BrivoLor.CHALLENGE_TIME + 0.9f;
                game.c_speed = 0;
            }

            spawn_acc = 1;
            // Must run after the setup call, since that call writes d_swarm_min_spawn for the new
            // level or challenge.
            group_size = game.d_swarm_min_spawn;
        }
        public void SetNextLevelSize()
        {
            if (game.challenge < 0)
            {
                switch (game.wave_num)
                {
                    case 1: Level01SZ(); break;
                    case 2: Level02SZ(); break;
                    case 3: Level03SZ(); break;
                    case 4: Level04SZ(); break;
                    case 5: Level05SZ(); break;
                    case 6: Level06SZ(); break;
                    case 7: Level07SZ(); break;
                    case 8: Level08SZ(); break;
                    // Wave 9 has no setting of its own and stages Level08's size again.
                    case 9: Level08SZ(); break;
                }
            }
            else
            {
                // Halving here and doubling in NewLevelSize keeps the current size, together with
                // the current corner and zoom. An 1800-wide arena passes 900 and stages 1800, so
                // challenges stage no change.
                NewLevelSize(game.arena_width * 0.5f, game.arena_height * 0.5f, game.arena_corner, game.camera.scale);
            }
        }
        /// <summary>
        /// x and y are half-extents, doubled as in SetLevelSize. Nothing in the live arena or
        /// camera changes here; the current values are copied into the prev_ fields and the targets
        /// into the next_ fields.
        /// </summary>
        public void NewLevelSize(float x, float y, float corner, float zoom)
        {
            game.prev_arena_corner = game.arena_corner;
            game.prev_arena_height = game.arena_height;
            game.prev_arena_width = game.arena_width;
            game.prev_camera_scale = game.camera.scale;
            game.next_arena_corner = corner;
            game.next_arena_width = x * 2;
            game.next_arena_height = y * 2;
            game.next_camera_scale = zoom;
        }
        /// <summary>
        /// Order matters. The arena comes first, then ScaleChallenge fills the live d_ values for
        /// challenges, and only then can the timers be seeded from them. ReduceTimes shortens those
        /// first waits, and UpdatePracticeSpeeds runs last, so the first timers use unscaled
        /// intervals while later reseeds use the scaled ones.
        /// </summary>
        public void SetLevelSize(float x, float y, float corner, float zoom)
        {
            SetLevelParameters(x * 2, y * 2, corner, zoom);
            // Campaign levels have already set the live values, so only challenges derive them,
            // using a weight of 0.
            if (game.challenge > -1)
            {
                ScaleChallenge(0);
            }
            SetNewEnemyTime();
            SetNewBombTime();
            SetNewShellTime();
            SetNewBlackholeTime();
            SetNewHunterTime();
            ReduceTimes();
            UpdatePracticeSpeeds();
        }
        /// <summary>
        /// Multiplies in place, so each call compounds; in practice mode a second call would
        /// stretch the swarm interval to 1.44 times its original value. The bomb factor is 1.0
        /// either way. ScaleChallenge rewrites these fields from their pairs, so calling it
        /// afterwards discards this scaling.
        /// </summary>
        public void UpdatePracticeSpeeds()
        {
            // Practice mode lengthens intervals and lowers movement multipliers, so a 2.25 swarm
            // interval becomes 2.7.
            game.d_spawn_swarm *= game.practice ? 1.2f : 1.0f;
            game.d_spawn_bomb *= game.practice ? 1.00f : 1.0f;
            game.d_spawn_hunter *= game.practice ? 1.2f : 1.0f;
            game.d_spawn_shell *= game.practice ? 1.25f : 1.0f;
            game.d_spawn_blackhole *= game.practice ? 1.5f : 1.0f;

            game.d_swarm_move *= game.practice ? .8f : 1.0f;
            game.d_hunter_move *= game.practice ? .9f : 1.0f;
            game.d_shell_move *= game.practice ? .9f : 1.0f;
            game.d_player_move *= game.practice ? .95f : 1.0f;
            game.d_player_acc *= game.practice ? .95f : 1.0f;
        }
        /// <summary>
        /// Shortens freshly seeded timers so a level's first spawns come early: swarm and bomb to
        /// 10%–30%, shell and hunter to 15%–40%, and blackhole to 25%–50%. With an enemy_timer of
        /// 2.5, the first swarm comes after 0.25 to 0.75. Non-positive timers of disabled kinds are
        /// left alone.
        /// </summary>
        public void ReduceTimes()
        {
            if (enemy_timer > 0)
                enemy_timer = game.RandomRange(0.1f * enemy_timer, 0.3f * enemy_timer);
            if (shell_timer > 0)
                shell_timer = game.RandomRange(0.15f * shell_timer, 0.4f * shell_timer);
            if (hunter_timer > 0)
                hunter_timer = game.RandomRange(0.15f * hunter_timer, 0.4f * hunter_timer);
            if (blackhole_timer > 0)
                blackhole_timer = game.RandomRange(0.25f * blackhole_timer, 0.5f * blackhole_timer);
            if (bomb_timer > 0)
                bomb_timer = game.RandomRange(0.1f * bomb_timer, 0.3f * bomb_timer);
        }
        /// <summary>
        /// Overwrites every live spawn interval and movement multiplier from its _min/_max pair
        /// through game.WeightedAverage with weight mod. Kill goal, group counts and arena size are
        /// left as they are.
        /// </summary>
        public void ScaleChallenge(float mod)
        {
            game.d_spawn_swarm = game.WeightedAverage(game.d_spawn_swarm_min, game.d_spawn_swarm_max, mod);
            game.d_spawn_bomb = game.WeightedAverage(game.d_spawn_bomb_min, game.d_spawn_bomb_max, mod);
            game.d_spawn_hunter = game.WeightedAverage(game.d_spawn_hunter_min, game.d_spawn_hunter_max, mod);
            game.d_spawn_shell = game.WeightedAverage(game.d_spawn_shell_min, game.d_spawn_shell_max, mod);
            game.d_spawn_blackhole = game.WeightedAverage(game.d_spawn_blackhole_min, game.d_spawn_blackhole_max, mod);
            game.d_swarm_move = game.WeightedAverage(game.d_swarm_move_min, game.d_swarm_move_max, mod);
            game.d_hunter_move = game.WeightedAverage(game.d_hunter_move_min, game.d_hunter_move_max, mod);
            game.d_shell_move = game.WeightedAverage(game.d_shell_move_min, game.d_shell_move_max, mod);
            game.d_player_move = game.WeightedAverage(game.d_player_move_min, game.d_player_move_max, mod);
            game.d_player_acc = game.WeightedAverage(game.d_player_acc_min, game.d_player_acc_max, mod);
        }

        /// <summary>
        /// Here x and y are the full width and height. The bounds are centered on ARENA_CENTER, so
        /// a width of 1840 puts left and right 920 to either side of its X.
        /// </summary>
        public void SetLevelParameters(float x, float y, float corner, float zoom)
        {
            game.arena_width = x;
            game.arena_height = y;
            game.arena_left = BrivoLor.ARENA_CENTER.X - x / 2;
            game.arena_right = BrivoLor.ARENA_CENTER.X + x / 2;
            game.arena_top = BrivoLor.ARENA_CENTER.Y - y / 2;
            game.arena_bottom = BrivoLor.ARENA_CENTER.Y + y / 2;
            game.arena_corner = corner;

            // Camera limits are the arena's top-left and bottom-right corners. The second argument
            // to InitializeCamera is built from 45% of SCREEN_CENTER.X and 30% of SCREEN_CENTER.Y.
            Vector2 cam_min = Vector2.UnitX * game.arena_left + Vector2.UnitY * game.arena_top;
            Vector2 cam_max = Vector2.UnitX * game.arena_right + Vector2.UnitY * game.arena_bottom;
            game.camera.InitializeCamera(BrivoLor.ARENA_CENTER, Vector2.UnitX * (BrivoLor.SCREEN_CENTER.X * .45f) + Vector2.UnitY * (BrivoLor.SCREEN_CENTER.Y * .3f),
                cam_min, cam_max, BrivoLor.SCREEN_CENTER, zoom);
        }
        /// <summary>
        /// x and y are offsets from ARENA_CENTER, and r counts eighths of a turn, so r = 2 gives
        /// π/2.
        /// </summary>
        public void PlayerStart(float x, float y, int r)
        {
            game.player_manager.CreatePlayers(BrivoLor.ARENA_CENTER + Vector2.UnitX * x + Vector2.UnitY * y, MathHelper.PiOver4 * r);
        }
        /// <summary>
        /// The position is an offset from ARENA_CENTER, as in PlayerStart.
        /// </summary>
        public void AddItem(float x, float y, ItemType it, bool extra)
        {
            game.item_manager.CreateItem(BrivoLor.ARENA_CENTER + Vector2.UnitX * x + Vector2.UnitY * y, it);
        }
        /// <summary>
        /// Uses the same offset and eighth-of-a-turn rotation as PlayerStart, so r = 4 faces π.
        /// </summary>
        public void AddEnemy(float x, float y, int r, EnemyType et)
        {
            game.enemy_manager.CreateEnemy(BrivoLor.ARENA_CENTER + Vector2.UnitX * x + Vector2.UnitY * y, MathHelper.PiOver4 * r, et);
        }
    }
}
