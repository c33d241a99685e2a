/*
 * Runs a single-player arena game on XNA as one Game subclass that keeps nearly all shared state
 * in public fields, which the managers it builds reach through a reference to this object. Each
 * Update copies next_game_state into game_state and hands control to one per-state method; that
 * method steps its own sub_state and advances state_timer by a fixed FRAMETIME per call, so a
 * state change written during a frame takes effect on the following Update. Draw renders the scene
 * into a refraction target and builds a normal map. It then composites both with the previous
 * frame through an effect and swaps two frame targets, so each finished frame feeds the next.
 * Points flow from AddScore into score_total and then, on death, completion or quitting, into the
 * local boards in stats and the online top-score list. Saving and loading go through an
 * EasyStorage device with XML serialization; saving runs on a background thread that sets
 * done_saving when it ends.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using EasyStorage;

using System.Xml.Serialization;


namespace Fireball {
    /// <summary>
    /// The constructor, Initialize and LoadContent run in that order before the first Update or
    /// Draw. The constructor builds the managers, Initialize creates the sync manager and sets up
    /// the camera, and LoadContent creates the textures, render targets and fonts that every draw
    /// method reads.
    /// </summary>
    public class BrivoLor : Microsoft.Xna.Framework.Game {
        /// <summary>
        /// MusicType values are used as indexes into music_names, so this enum and that array must
        /// keep the same order: MENU, 0, plays the first name and ENDING, 4, the fifth.
        /// </summary>
        public enum MusicType {
            MENU = 0,
            WAVES,
            CHALLENGE,
            ALTERNATE,
            ENDING
        };

        // Screen and arena constants
        public const int VIEWPORT_WIDTH = 1280;
        public const int VIEWPORT_HEIGHT = 720;
        /// <summary>
        /// FRAMETIME is one sixtieth of a second. Every per-state update adds it to state_timer
        /// once per call instead of reading GameTime, so a check such as state_timer &gt; 0.5f
        /// means about 30 calls. Timers here therefore count calls rather than wall-clock time.
        /// </summary>
        public const float FRAMETIME = 0.016666668f;
        public const float TOP_BORDER = 50f;
        public const float SIDE_BORDER = 100f;
        public const float ARENA_MAX_WIDTH = 4080f;
        public const float ARENA_MAX_HEIGHT = 3080f;

        // Angles
        public const float DEGREES_360 = 6.2831855f;
        /// <summary>
        /// The angle constants are radians named by their degree value; for example DEGREES_90 is
        /// pi/2. Draw calls pass them straight to SpriteBatch as rotations, and ClampAngle and
        /// AngleDiff use DEGREES_180 and DEGREES_360 as their wrap limits.
        /// </summary>
        public const float DEGREES_270 = 4.712389f;
        public const float DEGREES_180 = 3.1415927f;
        public const float DEGREES_120 = 2.0943952f;
        public const float DEGREES_90 = 1.5707964f;
        public const float DEGREES_60 = 1.0471976f;
        public const float DEGREES_45 = 0.7853982f;
        public const float DEGREES_30 = 0.5235988f;
        public const float DEGREES_15 = 0.2617994f;
        public const float DEGREES_1 = 0.017453292f;
        public const float DEGREES_0 = 0f;

        /// <summary>
        /// Width in world units of the four spoke lines that DrawBorders runs from each arena edge
        /// toward the centre; the camera scale is applied afterwards.
        /// </summary>
        private const float LINE_THICKNESS = 8f;
        /// <summary>
        /// Name of the single save file. LoadFromDevice checks for it and loads it; SaveToDevice
        /// deletes it and rewrites it on the same EasyStorage device.
        /// </summary>
        private const string file_game = "Fireball.xml";

        public Stats stats;
        public float arena_width = 1500.0f;
        public float arena_height = 1500.0f;
        /// <summary>
        /// Radius of the rounded corners. DrawCorner scales the corner texture by arena_corner /
        /// 256, and the straight border lines stop arena_corner short of each corner.
        /// </summary>
        public float arena_corner = 200.0f;
        /// <summary>
        /// The bounds come from ARENA_CENTER, a static field that is set before these instance
        /// initializers run. With the centre at (2040, 1540) and a half-size of 750, left is 1290,
        /// right 2790, top 790 and bottom 2290. The random position helpers, CapToArena,
        /// DrawBorders and the camera box in Initialize all read these four bounds.
        /// </summary>
        public float arena_left = ARENA_CENTER.X - 750.0f;
        public float arena_right = ARENA_CENTER.X + 750.0f;
        public float arena_top = ARENA_CENTER.Y - 750.0f;
        public float arena_bottom = ARENA_CENTER.Y + 750.0f;

        /// <summary>
        /// Target arena and camera values for the transition after a wave. The WAVE_DONE and
        /// FINISHED steps blend from the prev_ values to these with weight state_timer * 0.5, so
        /// each value is halfway after one second and has arrived after two.
        /// </summary>
        public float next_arena_width = 1500.0f;
        public float next_arena_height = 1500.0f;
        public float next_arena_corner = 200.0f;
        public float next_camera_scale = 1.0f;

        /// <summary>
        /// Starting values of that blend. With both sets at their defaults of 1500, 200 and 1.0,
        /// the blend leaves the arena unchanged.
        /// </summary>
        public float prev_arena_width = 1500.0f;
        public float prev_arena_height = 1500.0f;
        public float prev_arena_corner = 200.0f;
        public float prev_camera_scale = 1.0f;
        public float ending_fade = 0.0f;
        /// <summary>
        /// Running sum of the delays passed to AddCredit and AddCreditTitle. EndingUpdate resets
        /// it, queues every credit, then waits until state_timer passes this sum plus seven
        /// seconds.
        /// </summary>
        public float credit_timer = 0.0f;
        /// <summary>
        /// Grows by FRAMETIME on every unpaused update spent in the GAMEPLAY step; nothing here
        /// resets it.
        /// </summary>
        public float wave_timer = 0.0f;

        /// <summary>
        /// Set to 1.1 whenever a run starts or restarts, and set to state_timer, which rises from 0
        /// to 1, during the ending's closing fade.
        /// </summary>
        public float fade_fill;

        /// <summary>
        /// Shared generator behind every random helper below. InitializeGlobals creates it before
        /// the loop that fills alternating through RandomBool, so it exists before the constructor
        /// builds any manager.
        /// </summary>
        public System.Random random;

        /// <summary>
        /// Fixed palette, all fully opaque. Color is a value type, so helpers such as DrawBGFlash
        /// copy one of these and overwrite the copy's alpha without changing the field.
        /// </summary>
        public Color C_blue0 = new Color(0, 0, 40);
        public Color C_blue1 = new Color(5, 5, 60);
        public Color C_blue2 = new Color(15, 15, 105);
        public Color C_blue2h = new Color(20, 20, 130);
        public Color C_blue3 = new Color(25, 25, 155);
        public Color C_blue4 = new Color(35, 35, 230);
        public Color C_blue4s = new Color(110, 70, 210);
        public Color C_blue5 = new Color(100, 100, 245);
        public Color C_blue5h = new Color(180, 150, 255);
        public Color C_blue6 = new Color(180, 180, 255);

        public Color C_orange1 = new Color(45, 20, 0);
        public Color C_orange2 = new Color(80, 40, 0);
        public Color C_orange3 = new Color(120, 60, 0);
        public Color C_orange4 = new Color(170, 90, 0);
        public Color C_orange5 = new Color(185, 100, 0);
        public Color C_orange6 = new Color(225, 190, 30);

        public Color C_yellow3 = new Color(155, 160, 0);
        public Color C_yellow4 = new Color(190, 195, 0);
        public Color C_yellow5 = new Color(225, 230, 20);
        public Color C_yellow6 = new Color(250, 255, 50);

        public Color C_red1 = new Color(45, 0, 0);
        public Color C_red2 = new Color(80, 0, 0);
        public Color C_red3 = new Color(125, 10, 0);
        public Color C_red4 = new Color(175, 20, 0);

        public Color C_pink1 = new Color(60, 0, 50);
        public Color C_pink2 = new Color(105, 0, 95);
        public Color C_pink3 = new Color(150, 0, 140);
        public Color C_pink4 = new Color(195, 10, 185);
        public Color C_pink5 = new Color(225, 90, 215);
        public Color C_pink6 = new Color(245, 170, 235);

        public Color C_white4 = new Color(215, 215, 215);
        public Color C_white5 = new Color(235, 235, 235);
        public Color C_white6 = new Color(250, 250, 250);

        public Color C_aqua2 = new Color(10, 100, 120);
        public Color C_aqua3 = new Color(40, 140, 160);
        public Color C_aqua3s = new Color(0, 150, 170);
        public Color C_aqua4 = new Color(80, 180, 200);
        public Color C_aqua5 = new Color(120, 210, 230);
        public Color C_aqua6 = new Color(180, 240, 255);

        public Color C_black = new Color(0, 0, 0);

        /// <summary>
        /// Two parallel tables of twelve entries each: entry i of practice_recent_cutoff pairs with
        /// entry i of practice_recent_word. The cutoffs rise from 0 to 2,500,000, so both arrays
        /// must keep the same length and order.
        /// </summary>
        public int[] practice_recent_cutoff = new int[] { 0, 1000, 2500, 5000, 10000, 25000, 50000, 100000, 250000, 500000, 1000000, 2500000 };
        public string[] practice_recent_word = new string[] { "Nice", "Great", "Superb", "Excellent", "Awesome", "Fantastic", "Wonderful", "Astonishing", "Incredible", "Amazing", "Spectacular", "Unbelieavable" };

        /// <summary>
        /// Five recent totals per scoreboard, 30 slots for the six boards. Board sb owns slots sb*5
        /// to sb*5+4, newest first, as AddRecentScore keeps them.
        /// </summary>
        public long[] recent_scores = new long[SCOREBOARDS * 5];
        /// <summary>
        /// The ten largest positive combo sizes of the current run, in descending order, with zeros
        /// in unused slots. AddCombo feeds every positive size in here, not only sizes of ten or
        /// more.
        /// </summary>
        public int[] recent_combos_10plus = new int[10];

        public string friend_name = "";
        public string player_name = "";
        public long friend_score = 0L;
        /// <summary>
        /// Best score for the board being played. LoadGoalScores loads it at the start of each run,
        /// and AddScore or AddScoreSilent raise it whenever the running total passes it, so it
        /// always shows the higher of the saved best and the current run.
        /// </summary>
        public long player_score = 0L;
        /// <summary>
        /// Best combo for the current board. It is loaded together with player_score and raised by
        /// AddCombo when the run's biggest combo beats it. AddToLifetimeScore sends player_score
        /// and player_combo, not the run's own totals, to the online list.
        /// </summary>
        public int player_combo = 0;

        /// <summary>
        /// Best score and combo for each challenge, filled by LoadChallengeScores. Index i holds
        /// board i + 1, because board 0 belongs to wave mode.
        /// </summary>
        public long[] challenge_scores = new long[CHALLENGES];
        public int[] challenge_combo = new int[CHALLENGES];

        public bool cheats = false;
        /// <summary>
        /// While this is set, GameplayUpdate runs only the pause menu and the vibration pause.
        /// Update sets it when the window has been inactive for more than six updates during
        /// gameplay; resuming from the pause menu clears it.
        /// </summary>
        public bool paused = false;
        public bool half_speed = false;
        public bool option_sfx = true;
        public bool option_music = true;
        public bool option_vibration = true;
        /// <summary>
        /// When true, PauseMenu opens without creating its UI element and leaves pause_ui at -1.
        /// Every later use of pause_ui checks for -1 first.
        /// </summary>
        public bool pause_hide = false;

        public int bloom_settings;

        public float timer1 = 0.0f;
        public float timer2 = 0.0f;

        public bool running_slow = false;

        /// <summary>
        /// pulse advances 0.05 radians per BackgroundUpdate and wraps at 2*pi, which is about 126
        /// updates or 2.1 seconds per cycle at 60 updates a second. pulse_out maps it through 0.5 +
        /// 0.5*sin into the range 0 to 1 and drives the border colour blend and the player's
        /// breathing scale.
        /// </summary>
        public float pulse = 0.0f;
        public float pulse_out = 0.0f;

        public float boost_up = 0.0f;

        /// <summary>
        /// Frame counters stepped in BackgroundUpdate: frame_counter_2 alternates between 0 and 1,
        /// frame_counter_3 cycles 0 to 2 and frame_counter_4 cycles 0 to 3. The wave transition
        /// emits a background cone particle only when frame_counter_2 is 0, that is, every other
        /// update.
        /// </summary>
        public int frame_counter_2 = 0;
        public int frame_counter_3 = 0;
        public int frame_counter_4 = 0;

        /// <summary>
        /// Set by the difficulty screen when its second option is chosen, and cleared on entering
        /// challenge select. In practice, AddScoreSilent and AddToLifetimeScore add nothing and
        /// SuperComboSize is 25 instead of 50.
        /// </summary>
        public bool practice = false;
        public bool reduced_effects = false;
        /// <summary>
        /// Refreshed from Guide.IsTrialMode on every active Update outside the start screen. In
        /// trial, saving is skipped, scoreboards are local only, challenge select unlocks only the
        /// first challenge and wave mode stops after wave 4.
        /// </summary>
        public bool trial_mode = false;

        /// <summary>
        /// Twenty independent toggles for AlternatingBool, seeded randomly in InitializeGlobals;
        /// the index passed must be 0 to 19.
        /// </summary>
        public bool[] alternating;

        /// <summary>
        /// Current wave, 1 to 8. At the prompt after a run it can be cycled among unlocked waves
        /// before the wave is replayed.
        /// </summary>
        public int wave_num = 1;
        /// <summary>
        /// -1 means wave mode; 0 to 4 picks a challenge. Scoreboard indexes are challenge + 1
        /// everywhere, so wave mode uses board 0 and challenge 0 uses board 1.
        /// </summary>
        public int challenge = 0;
        /// <summary>
        /// c_timer counts down during a challenge, and c_speed is derived as 1 - c_timer /
        /// CHALLENGE_TIME, clamped at 0. With 180 seconds, 90 seconds left gives 0.5; the challenge
        /// ends when c_timer reaches zero.
        /// </summary>
        public float c_timer = 0f;
        public float c_speed = 0f;
        /// <summary>
        /// Kills counted toward the wave goal. They are compared with d_kill_goal in the GAMEPLAY
        /// step and reset when a wave completes, at the end of the transition and by ResetGameplay.
        /// </summary>
        public int enemies_killed = 0;

        /// <summary>
        /// Index in item_manager.item of the one item that DrawItems2 draws into the normal map; -1
        /// means none is drawn.
        /// </summary>
        public int blackhole_num = -1;

        /// <summary>
        /// Pending-save flag. MaybeSaveScoreboard, MaybeSaveScoreboardTimer and the quit option
        /// each clear it before calling SaveToDevice, so one pending change produces one save.
        /// </summary>
        public bool save_scoreboard = false;
        /// <summary>
        /// Content names of the music tracks, indexed by MusicType; UpdateMusicTrack passes the
        /// selected name to the audio manager.
        /// </summary>
        public string[] music_names = new string[] { "fireball_menu", "fireball_waves", "fireball_challenge", "fireball_alternate", "fireball_ending" };

        /// <summary>
        /// Both start at -1 and are equal, so UpdateMusicTrack starts nothing until PlayMusicTrack
        /// requests a real track. music_gameplay_offset, 0 to 2, rotates which track
        /// PlayGameplayMusicTrack picks; any other value requests none.
        /// </summary>
        public int music_track_playing = -1;
        public int music_track_next = -1;
        public int music_gameplay_offset = 0;

        public string desc_challenge1 = "5 unique settings and scoreboards";
        public string desc_challenge2 = "3 minutes of increasing speed/difficulty";
        public string desc_waves1 = "8 sequential waves with 1 total score";
        public string desc_waves2 = "Each wave has a kill goal";

        /// <summary>
        /// Both arrays are indexed by challenge number 0 to 4, the same numbering GetChallengeName
        /// uses.
        /// </summary>
        public string[] challenge_desc1 = new string[] { "Snowballs Only", "Snowballs, Icecubes, and Shells", "Snowballs and Icecubes", "Snowballs, Shells, and Blackholes", "Snowballs and Blackholes" };
        public string[] challenge_desc2 = new string[] { "Very fast speeds in a massive arena", "Abundant bombs and enemies", "Precision movement with few bombs", "Dramatic speed increase over time", "Tight arena with overwhelming enemies" };

        // Challenge constants
        public static float CHALLENGE_TIME = 180.0f;
        /// <summary>
        /// CHALLENGES sizes challenge_scores and challenge_combo and sets the wrap-around of the
        /// challenge menu; SCOREBOARDS adds board 0 for wave mode. Static initializers run in
        /// textual order, so SCOREBOARDS must stay below CHALLENGES to read 5 rather than 0.
        /// Neither value may change after the arrays sized from them exist.
        /// </summary>
        public static int CHALLENGES = 5;
        public static int SCOREBOARDS = CHALLENGES + 1;

        // Difficulty settings
        public int d_max_non_bombs;
        public int d_swarm_min_spawn;
        public int d_swarm_max_spawn;
        public int d_shell_spawns;
        public float d_swarm_move;
        public float d_hunter_move;
        public float d_shell_move;
        /// <summary>
        /// Kill count that ends a wave in wave mode: the GAMEPLAY step completes the wave as soon
        /// as enemies_killed is at least this value.
        /// </summary>
        public int d_kill_goal;
        public float d_player_move;
        public float d_player_acc;
        public float d_spawn_swarm;
        public float d_spawn_bomb;
        public float d_spawn_hunter;
        public float d_spawn_shell;
        public float d_spawn_blackhole;

        public float d_spawn_swarm_max;
        public float d_spawn_bomb_max;
        public float d_spawn_hunter_max;
        public float d_spawn_shell_max;
        public float d_spawn_blackhole_max;
        public float d_swarm_move_max;
        public float d_hunter_move_max;
        public float d_shell_move_max;
        public float d_player_move_max;
        public float d_player_acc_max;
        public float d_spawn_swarm_min;
        public float d_spawn_bomb_min;
        public float d_spawn_hunter_min;
        public float d_spawn_shell_min;
        public float d_spawn_blackhole_min;
        public float d_swarm_move_min;
        public float d_hunter_move_min;
        public float d_shell_move_min;
        public float d_player_move_min;
        public float d_player_acc_min;


        // Sound counts
        public int sound_spawn;
        public int sound_hit;
        public int sound_shield;
        public int sound_small_die;
        public int sound_large_die;
        public int sound_bomb_die;
        public int sound_drone_spawn;
        public int sound_player_shield;

        // Music
        public float music_fade = 0.0f;
        /// <summary>
        /// Two volume factors whose product goes to the audio manager. music_fade is the crossfade
        /// envelope used when switching tracks; music_volume is the fade-in that Update pulls down
        /// during pauses and inactivity.
        /// </summary>
        public float music_volume = 0f;

        /// <summary>
        /// Only records the request; the change itself happens in UpdateMusicTrack. Asking again
        /// for the playing track therefore changes nothing, and a new request replaces any pending
        /// one.
        /// </summary>
        public void PlayMusicTrack(int track) {
            music_track_next = track;
        }

        /// <summary>
        /// While a different track is requested, music_fade drops by 1/30 per call, and the new
        /// track starts once the audible product music_fade * music_volume is at most 0.1; from
        /// full volume that takes about 27 calls. If the volume is already low, for example 0 after
        /// inactivity, the swap happens on the first call. Starting a track resets music_fade to 1.
        /// Once the request matches, music_volume rises by 1/30 per call, from 0 to full in 30
        /// calls.
        /// </summary>
        public void UpdateMusicTrack() {
            if (music_track_next != music_track_playing) {
                music_fade = Math.Max(0.0f, music_fade - (1.0f / 30.0f));

                if (music_fade * music_volume <= 0.1f) {
                    audio.PlayMusic(music_names[music_track_next]);
                    music_fade = 1.0f;
                    music_track_playing = music_track_next;
                }
            } else {
                music_volume = Math.Min(1.0f, music_volume + (1.0f / 30.0f));
            }

            audio.SetMusicVolume(music_fade * music_volume);
        }

        /// <summary>
        /// Called once per unpaused gameplay update, before the managers update, so each counter
        /// holds only what the current frame added.
        /// </summary>
        public void ResetSoundCounts() {
            sound_spawn = 0;
            sound_hit = 0;
            sound_shield = 0;
            sound_small_die = 0;
            sound_large_die = 0;
            sound_bomb_die = 0;
            sound_drone_spawn = 0;
            sound_player_shield = 0;
        }

        // Managers
        private OnlineDataSyncManager m_sync_manager;
        /// <summary>
        /// Online score lists, one per scoreboard, with up to MAX_GLOBALS entries each.
        /// PlayerSignedOut replaces the container with an empty one, so entries gathered for the
        /// previous profile are dropped.
        /// </summary>
        TopScoreListContainer top_scores;

        // Textures
        public Texture2D[] textures;
        /// <summary>
        /// Origin of every texture, set to half its width and height so sprites rotate and scale
        /// about their middle. LoadContent sets the two corner textures' origins to zero.
        /// </summary>
        public Vector2[] texture_centers;

        /// <summary>
        /// Indexes on layer 1 returned by CreateUIElement for the title prompt and the main menu;
        /// start_ui is used to reach the prompt when Start is pressed.
        /// </summary>
        public int start_ui = -1;
        public int menu_ui = -1;

        /// <summary>
        /// The order must match the TextureList enum: LoadTexture loads entry i for enum value i,
        /// and the draw code indexes textures by enum value. DrawParticlesIce2 draws the entry one
        /// past the ICE_SPARK texture index, so that pair must stay adjacent here.
        /// </summary>
        string[] texture_files = {
			"tutorial1",
			"tutorial2",
            "corner1",
            "corner2",
			"ui_circle512",
			"ui_circle128",
            "enemy_snowball1",
			"enemy_snowball1h",
			"enemy_snowball1n",
            "enemy_icecube1",
			"enemy_icecube1h",
			"enemy_icecube1n",
          	"enemy_shell2",
			"enemy_shell2h",
			"enemy_shell2n",
            "enemy_burst1",
			"enemy_burst1h",
			"enemy_burst1n",
			"ui_box128",
			"ui_boxgradient128",
			"ui_boxgradient2",
			"ui_boxgradient3",
			"gradient_circle_mid",
			"ui_ring_gradient2",
			"ui_ring_inverted2",
			"player_fireball1",
			"player_fireball1h",
			"player_fireball1n",
			"item_blackhole1",
			"item_blackhole1h",
			"item_blackhole1n",
			"hot_streak1",
            "fx_hot_spark1",
            "ice_streak1",
            "ice_streak1n",
            "fx_ice_shard1",
			"fx_ice_shard1n",
			"fx_burst1",
			"fx_beam1",
			"fx_explosion1",
			"fx_ring3",
			"fx_ring4",
			"radian_logo1",
			"radian_logo2",
			"rg_logo2",
			"brivolors_title1",
			"brivolors_title2",
			"fireball_logo1",
			"fireball_logo2",
			"fireball_logo3",
			"fireball_logo4",
			"fireball_logo5",
			"bg_gradient2",
			"bg_gradient1",
			"ui_pill_1w2h",
			"ui_pill_1w4h",
			"ui_pill_1w4h_outline",
			"ui_pill_1w8h",
			"ui_pill_1w8h_outline",
			"ui_pill_1w32h",
			"", };

        /// <summary>
        /// Loads entry t_num and stores half its size as its origin; a 128 by 128 texture gets (64,
        /// 64). It needs Content to be ready, so it is only called from LoadContent.
        /// </summary>
        private void LoadTexture(int t_num) {
            textures[t_num] = Content.Load<Texture2D>(texture_files[t_num]);
            texture_centers[t_num] = new Vector2(textures[t_num].Width / 2.0f, textures[t_num].Height / 2.0f);
        }

        // Globals
        public float TranslateControllerNumber(int i) {
            // Maps 0 to -1, 1 to 0, 2 to 2 and 3 to 1; any other value, negative ones included,
            // also gives -1.
            switch (i) {
                case 0: return -1f;

                case 1: return 0f;

                case 2: return 2f;

                case 3: return 1f;

                default: return -1f;
            }
        }

        /// <summary>
        /// Runs first in the constructor, so every field it sets is ready before any manager is
        /// built. It creates the random generator before the loop that uses it and restores the
        /// option flags. It also replaces stats with a new object and clears the running total, all
        /// recent totals and the recent combos.
        /// </summary>
        public void InitializeGlobals() {
            random = new Random();
            bloom_settings = 0;
            alternating = new bool[20];

            for (int i = 0; i < 20; i++) {
                // Random start values make each AlternatingBool sequence begin at an unpredictable
                // phase.
                alternating[i] = RandomBool();
            }

            option_sfx = true;
            option_music = true;
            option_vibration = true;
            cheats = true;
            trial_mode = false;
            pause_hide = false;
            half_speed = false;

            pulse_out = 0.0f;
            pulse = 0.0f;

            stats = new Stats();

            score_total = 0L;
            for (int i = 0; i < SCOREBOARDS * 5; i++) {
                recent_scores[i] = 0L;
            }
            ClearRecentCombos();
        }

        /// <summary>
        /// Maps challenge numbers 0 to 4 to their display names; the case order in the switch does
        /// not matter. Any other value, including -1 for wave mode, yields an empty string.
        /// </summary>
        public string GetChallengeName(int c) {
            switch (c) {
                case 4:
                    return "Proximity";
                case 0:
                    return "Blizzard";
                case 1:
                    return "Overload";
                case 2:
                    return "Patience";
                case 3:
                    return "Escalation";
                default:
                    return "";
            }
        }

        /// <summary>
        /// The indexes match sb_state: 0 local, 1 friends, 2 global; any other value gives an empty
        /// string.
        /// </summary>
        public string GetScoreboardName(int sb) {
            switch (sb) {
                case 0:
                    return "LOCAL SCOREBOARD";
                case 1:
                    return "FRIENDS SCOREBOARD";
                case 2:
                    return "GLOBAL SCOREBOARD";
                default:
                    return "";
            }
        }

        // Game Constants
        public static Vector2 SCREEN_CENTER = new Vector2(640.0f, 360.0f);
        /// <summary>
        /// World position of the arena's middle, (2040, 1540). The arena bounds, the border
        /// drawing, FlipPosition and the centre-biased spawn helper all measure from it, and
        /// PositionTransform maps it to the screen through the camera.
        /// </summary>
        public static Vector2 ARENA_CENTER = new Vector2(1920.0f + 120.0f, 1560.0f - 20.0f);

        /// <summary>
        /// Loads the best score and combo for the current mode's board, challenge + 1, so wave mode
        /// with challenge -1 reads board 0. GameplayUpdate calls it after ResetGameplay on every
        /// start or restart.
        /// </summary>
        public void LoadGoalScores() {
            player_score = stats.GetPlayerBestScore(player_name, challenge + 1);
            player_combo = stats.GetPlayerBestCombo(player_name, challenge + 1);
        }

        public void LoadChallengeScores() {
            for (int i = 0; i < CHALLENGES; i++) {
                challenge_scores[i] = stats.GetPlayerBestScore(player_name, i + 1);
                challenge_combo[i] = stats.GetPlayerBestCombo(player_name, i + 1);
            }
        }

        /// <summary>
        /// Updates the run's combo records. A size of 12 after a best of 8 sets combo_biggest to
        /// 12, lifts player_combo if it was lower, counts one combo of ten or more and inserts 12
        /// into the recent list. A size of 60 also counts toward combos_50plus. Zero or negative
        /// sizes change nothing.
        /// </summary>
        public void AddCombo(int size) {
            if (size > combo_biggest) {
                combo_biggest = size;
                if (combo_biggest > player_combo)
                    player_combo = combo_biggest;
            }

            if (size >= 10) {
                combos_10plus++;
            }

            if (size >= 50) {
                combos_50plus++;
            }

            if (size > 0) {
                AddRecentCombo(size);
            }
        }

        public void ClearRecentCombos() {
            for (int i = 0; i < 10; i++) {
                recent_combos_10plus[i] = 0;
            }
        }

        /// <summary>
        /// Inserts into a fixed ten-slot list kept in descending order. The first slot holding a
        /// smaller value receives the new size; everything from there down shifts one place and the
        /// last value drops off. Inserting 20 into 30, 20, 10, 0 lands after the existing 20
        /// because the test is strictly greater, giving 30, 20, 20, 10. A size not above the last
        /// slot of a full list is discarded.
        /// </summary>
        public void AddRecentCombo(int size) {
            // Find insert location
            for (int i = 0; i < 10; i++) {
                if (size > recent_combos_10plus[i]) {
                    // Move everything down one
                    for (int j = 9; j > i; j--) {
                        recent_combos_10plus[j] = recent_combos_10plus[j - 1];
                    }
                    // Insert
                    recent_combos_10plus[i] = size;
                    break;
                }
            }
        }

        /// <summary>
        /// Combo size that counts as a super combo: 25 in practice, 50 otherwise.
        /// </summary>
        public int SuperComboSize() {
            return (practice ? 25 : 50);
        }

        /// <summary>
        /// Scores only while player 0 is alive and, unlike AddScoreSilent, also scores in practice.
        /// The amount goes to both score_total and score_recent, and any positive amount restarts
        /// the two-second fade of the recent figure. A negative amount lowers both totals without
        /// restarting the fade.
        /// </summary>
        public void AddScore(int s) {
            if (player_manager.player[0].alive) {
                score_total += s;
                score_recent += s;
                if (score_total > player_score) {
                    player_score = score_total;
                }
                if (s > 0) {
                    score_recent_fade = 1.0f;
                }
            }
        }

        /// <summary>
        /// Adds to the total only, leaving the recent figure and its fade alone. Adds nothing in
        /// practice or while player 0 is dead.
        /// </summary>
        public void AddScoreSilent(int s) {
            if ((!practice) && player_manager.player[0].alive) {
                score_total += s;
                if (score_total > player_score) {
                    player_score = score_total;
                }
            }
        }

        /// <summary>
        /// Rounds sparks up to a multiple of five using integer division: 0 stays 0, 1 to 5 give 5
        /// and 6 gives 10.
        /// </summary>
        public int SparkScore() {
            return ((sparks + 4) / 5) * 5;
        }

        /// <summary>
        /// Called from BackgroundUpdate on every update; the fade falls by 1/120 per call, two
        /// seconds at 60 updates a second. Math.Max clamps it to exactly zero, so the equality test
        /// clears score_recent on the update where the fade runs out.
        /// </summary>
        public void FadeScores() {
            score_recent_fade = Math.Max(0, score_recent_fade - (1.0f / 120.0f));

            if (score_recent_fade == 0.0f) {
                score_recent = 0L;
            }
        }

        /// <summary>
        /// Shifts board sb's five slots one place toward the end, dropping the oldest, and writes
        /// the new score first. For sb 2 that means slots 10 to 14, with the newest in slot 10. sb
        /// must be 0 to 5.
        /// </summary>
        public void AddRecentScore(long score, int sb) {
            for (int i = 4; i > 0; i--) {
                recent_scores[(sb * 5) + i] = recent_scores[(sb * 5) + i - 1];
            }
            recent_scores[(sb * 5)] = score;
        }

        /// <summary>
        /// Records a finished run, only outside practice and only with a positive total. The total
        /// becomes the newest recent score for board challenge + 1 and is entered, with the run's
        /// biggest combo, into that local board and the lifetime total in stats. The online entry
        /// also needs the profile on controller 0 signed in to Live with the AllowTradeContent
        /// privilege, and it submits the board's best values, player_score and player_combo. Here
        /// it is called on death, at the end of a finished run and when quitting from a manual
        /// pause.
        /// </summary>
        public void AddToLifetimeScore() {
            if (!practice) {
                if (score_total > 0L) {
                    AddRecentScore(score_total, challenge + 1);
                    stats.AddLocalScore(score_total, combo_biggest, player_name, challenge + 1);

                    stats.AddToLifetimeScore(score_total);

                    // Online score
                    SignedInGamer gamer = Gamer.SignedInGamers[(PlayerIndex)input.Controllers[0].ControllerIndex];

                    // Gamer.SignedInGamers yields null when no profile is signed in at that index,
                    // so without a profile the online step is skipped.
                    if (gamer != null && gamer.IsSignedInToLive)
                    {
                        if (gamer.Privileges.AllowTradeContent)
                        {
                            TopScoreEntry ts_entry = new TopScoreEntry(player_name, player_score, player_combo);

                            top_scores.addEntry(challenge + 1, ts_entry, m_sync_manager);
                        }
                    }
                }
            }
        }

        // Enemies and items
        public EnemyManager enemy_manager;
        public ItemManager item_manager;
        /// <summary>
        /// Set when a run is over rather than between waves: a challenge timer ran out, wave 8 was
        /// completed or the trial limit was reached. RESPAWN_WAIT and ReturnToMenu branch on it.
        /// </summary>
        public bool finished;

        // Particle systems
        public ParticleManager[] particle_manager;

        // Players
        public PlayerManager player_manager;

        // Scoring
        public long score_total;
        /// <summary>
        /// Sum of the points gained since the last fade ran out, shown as the recent score.
        /// FadeScores clears it two seconds after the last positive gain.
        /// </summary>
        public long score_recent;
        public float score_recent_fade;

        public int sparks;
        /// <summary>
        /// Biggest combo of the current run. ResetGameplay zeroes it with the other run counters,
        /// and AddToLifetimeScore stores it with the score on the local board.
        /// </summary>
        public int combo_biggest;
        public int combos_10plus;
        public int combos_50plus;

        // Fonts
        public SpriteFont small_font;
        public SpriteFont large_font;

        // Core components
        public GraphicsDeviceManager graphics;
        /// <summary>
        /// Shared by every draw helper. None of the helpers calls Begin or End, so they must run
        /// between the Begin and End calls made in MenuDraw, GameplayDraw or RenderNormalMap.
        /// </summary>
        public SpriteBatch sprite_batch;

        /// <summary>
        /// Registered as a game component, so base.Draw runs it. Its brightness_overload is raised
        /// by ScreenFlash and by the death sequence, and lowered by 0.01 per update in
        /// BackgroundUpdate.
        /// </summary>
        public BloomComponent bloom;

        // Managers
        public SpawnManager spawn_manager;
        public CellManager cell_manager;
        /// <summary>
        /// Three layers. Layer 0 is drawn inside the refraction pass beneath the scene, layer 1
        /// holds the normal screens and the HUD, and layer 2 holds the pause menu and its notices
        /// and is drawn last.
        /// </summary>
        public UIManager[] ui_manager;
        public InputHandler input;
        public AudioManager audio;
        public Camera camera;



        // Game states
        public GameState game_state;
        /// <summary>
        /// State changes are written here and applied at the top of the next Update, so the rest of
        /// the current frame still finishes under the old state.
        /// </summary>
        public GameState next_game_state;
        /// <summary>
        /// Step counter within the current state. Every state change sets it back to 0, so the new
        /// state's first call runs its setup step.
        /// </summary>
        public int sub_state;
        /// <summary>
        /// Seconds spent in the current step; advanced by FRAMETIME per call and reset at most step
        /// changes.
        /// </summary>
        public float state_timer;
        /// <summary>
        /// Counts consecutive Update calls while the window is inactive. From the seventh on, music
        /// is silenced, controller 0 vibration stops and gameplay pauses; any active update resets
        /// the count.
        /// </summary>
        public int active_wait = 0;

        /// <summary>
        /// Main menu page: 0 is the option list, 1 and 2 are the two how-to-play pages.
        /// menu_selection is shared by every menu and the pause menu, so each one resets it on
        /// entry.
        /// </summary>
        public int menu_state;
        public int menu_selection;

        /// <summary>
        /// Pause menu step, 0 to 4, driven by PauseMenu. Setting it to 0 makes the next call
        /// rebuild the menu.
        /// </summary>
        public int pause_state;
        public float pause_timer;

        public int sb_page = 0;
        /// <summary>
        /// LoadSBData can force this back to 0 when online boards are unavailable; the X button
        /// cycles it 0, 1, 2, 0.
        /// </summary>
        public int sb_state = 2; // 0 Local, 1 Friends, 2 Global

        /// <summary>
        /// show_challenge_info follows the RB button on the select screens. allow_filter holds
        /// LoadSBData's decision on whether online boards may be shown.
        /// </summary>
        public bool show_challenge_info = false;
        public bool allow_filter = true;

        /// <summary>
        /// True when the player paused during play; false when PauseMenu runs as the prompt after a
        /// death or a finished run. It decides whether Back resumes, whether RB and LB cycle the
        /// wave, whether quitting asks for confirmation and whether quitting records the score.
        /// </summary>
        public bool pause_menu = true;
        public int pause_ui = -1;

        /// <summary>
        /// how_to_play requests the tutorial overlay for the coming spawn, showed_how_to_play
        /// remembers that it was shown this session, and how_to_play_stage is the overlay's page, 0
        /// or 1.
        /// </summary>
        public bool how_to_play;
        public bool showed_how_to_play;
        public int how_to_play_stage = 0;

        public int temp_wave = 0;

        /// <summary>
        /// False while a save started by the quit option is running. The save thread sets it back
        /// to true on every exit path, and the quit step waits for it, or for four seconds, before
        /// exiting.
        /// </summary>
        public bool done_saving = true;

        public int bg_color;
        /// <summary>
        /// Strength of the full-screen flash, 0 to 1. DrawBGFlash uses it as alpha, and
        /// BackgroundUpdate lowers it by 2/60 per update, so a flash of 1 fades in 30 updates.
        /// </summary>
        public float bg_flash;

        /// <summary>
        /// Drives the audio filter named BombFilter at death_filter * 100. During the death
        /// sequence it rises 0.03 per update while BackgroundUpdate takes back 0.005, a net 0.025,
        /// so from 0.1 it reaches 1 in 36 updates. Afterwards it falls 0.005 per update, taking 200
        /// updates from 1 to 0.
        /// </summary>
        public float death_filter;

        /// <summary>
        /// Ten rows of the scoreboard page shown on the select screens, filled by LoadSBData and
        /// LoadSBDataMyGamertag. An empty online row has rank -1, score 0 and an empty name.
        /// </summary>
        public int[] sb_rank = new int[10];
        public long[] sb_scores = new long[10];
        public int[] sb_combos = new int[10];
        public string[] sb_names = new string[] { "", "", "", "", "", "", "", "", "", "" };

        //previous frame snapshot for double buffering
        public RenderTarget2D previous_frame, frame_target;
        /// <summary>
        /// The scene is drawn here first. Once it is unbound, RenderNormalMap draws it as the
        /// sprite texture of the refraction effect.
        /// </summary>
        public RenderTarget2D refraction_target;
        /// <summary>
        /// Normal-map layer drawn by DrawNormalMaps and bound as texture 1 for the refraction
        /// effect.
        /// </summary>
        public RenderTarget2D normal_target;
        /// <summary>
        /// Loaded from the Refraction asset. RenderNormalMap applies every pass of its current
        /// technique while drawing refraction_target, with normal_target and previous_frame bound.
        /// </summary>
        public Effect refraction_effect;
        /// <summary>
        /// Rotation of the arena background gradient: half a turn per second during wave
        /// transitions and 0 otherwise.
        /// </summary>
        public float bg_rot = 0.0f;

        #region Game constructor

        /// <summary>
        /// Order matters here. InitializeGlobals runs first so that random and stats exist, and the
        /// GamerServicesComponent is added before any Gamer or Guide call. The audio manager is
        /// registered as a service, and the bloom component is added so base.Draw runs it. Then one
        /// particle manager per ParticleType is created, sized from ParticleManager.max_pt,
        /// followed by the gameplay managers, the camera and the input handler. All three UI layers
        /// are constructed before any is initialized with its layer index; the sync manager is
        /// created later, in Initialize.
        /// </summary>
        public BrivoLor() {

            InitializeGlobals();

            GamerServicesComponent gamer_services = new GamerServicesComponent(this);
            Components.Add(gamer_services);

            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = VIEWPORT_WIDTH;
            graphics.PreferredBackBufferHeight = VIEWPORT_HEIGHT;

            this.graphics.SynchronizeWithVerticalRetrace = true;
            // With a variable time step and vertical sync, Update and Draw run about once per
            // refresh; game logic ignores elapsed time and adds FRAMETIME per call instead.
            this.IsFixedTimeStep = false;

            Content.RootDirectory = "Content";

            // The audio manager receives the three XACT files from Content: global settings, wave
            // bank and sound bank. It is registered as a service so components can find it.
            audio = new AudioManager(this, "Content\\Detonator.xgs", "Content\\Detonator.xwb", "Content\\Detonator.xsb", this);
            Services.AddService(typeof(AudioManager), audio);

            bloom = new BloomComponent(this);
            Components.Add(bloom);

            particle_manager = new ParticleManager[(int)ParticleType.NUM_PARTICLE_TYPES];

            for (int i = 0; i < (int)ParticleType.NUM_PARTICLE_TYPES; i++) {
                particle_manager[i] = new ParticleManager((ParticleType)i, this, ParticleManager.max_pt[i]);
            }

            player_manager = new PlayerManager(this);
            enemy_manager = new EnemyManager(this);

            item_manager = new ItemManager(this);

            spawn_manager = new SpawnManager(this);

            cell_manager = new CellManager(this);

            camera = new Camera(this);

            input = new InputHandler(this);

            // We have three layers of UI_Managers (0 for back, 1 for normal, 2 for menus)
            ui_manager = new UIManager[(int)UILayerTypes.NUM_LAYER_TYPES];

            for (int i = 0; i < (int)UILayerTypes.NUM_LAYER_TYPES; i++) {
                ui_manager[i] = new UIManager(this);
            }

            for (int i = 0; i < (int)UILayerTypes.NUM_LAYER_TYPES; i++) {
                ui_manager[i].Initialize(i);
            }

            textures = new Texture2D[(int)TextureList.NUM_TEXTURELIST];
            texture_centers = new Vector2[(int)TextureList.NUM_TEXTURELIST];

            // All players share the single InputHandler.
            for (int i = 0; i < PlayerManager.MAX_PLAYERS; i++) {
                player_manager.player[i].input = input;
            }


            paused = false;

            // These are static events. Both handlers react only to the profile at controller 0's
            // index, and both route to PlayerSignedOut.
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignOut);
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignIn);

            top_scores = new TopScoreListContainer(SCOREBOARDS, GameSaveData.MAX_GLOBALS, this);

        }

        /// <summary>
        /// A new sign-in on controller 0's index runs the same reset as a sign-out, so the session
        /// restarts under whichever profile is now there.
        /// </summary>
        private void SignIn(object sender, SignedInEventArgs e)
        {
            if (e.Gamer.PlayerIndex == (PlayerIndex)input.Controllers[0].ControllerIndex)
            {
                PlayerSignedOut();
            }
        }

        private void SignOut(object sender, SignedOutEventArgs e)
        {
            if (e.Gamer.PlayerIndex == (PlayerIndex)input.Controllers[0].ControllerIndex)
            {
                PlayerSignedOut();
            }
        }

        /// <summary>
        /// Rereads the name from the profile on controller 0, falling back to "Fireball", clears
        /// gameplay and calls ReturnToMenu, then overwrites next_game_state with GS_START. Since
        /// the last write wins, ReturnToMenu's choice of screen is discarded while its reset steps
        /// remain. It also replaces top_scores with an empty container and stops the sync manager
        /// without a callback, which needs m_sync_manager to exist, so Initialize must have run.
        /// </summary>
        public void PlayerSignedOut()
        {
            SignedInGamer gamer = Gamer.SignedInGamers[(PlayerIndex)input.Controllers[0].ControllerIndex];

            if (gamer != null)
            {
                player_name = gamer.Gamertag;
            }
            else
            {
                player_name = "Fireball";
            }

            ResetGameplay(true);
            ReturnToMenu();
            top_scores = new TopScoreListContainer(SCOREBOARDS, GameSaveData.MAX_GLOBALS, this);
            m_sync_manager.stop(null);
            next_game_state = GameState.GS_START;
        }
    
        #endregion

        #region Initialization

        /// <summary>
        /// Puts the game on the start screen with a zeroed timer and step, points the camera at the
        /// arena, binds controller slot 0 to index 0 and resets the wave. The sync manager is
        /// created and added as a component before base.Initialize so it is initialized with the
        /// other components; base.Initialize then calls LoadContent.
        /// </summary>
        protected override void Initialize() {
            timer1 = 0.0f;
            timer2 = 0.0f;

            game_state = next_game_state = GameState.GS_START;
            state_timer = 0.0f;
            sub_state = 0;

            // Define the box that contains the arena
            Vector2 screen_topleft = (Vector2.UnitX * arena_left) + (Vector2.UnitY * arena_top);
            Vector2 screen_botright = (Vector2.UnitX * arena_right) + (Vector2.UnitY * arena_bottom);

            camera.InitializeCamera(SCREEN_CENTER, SCREEN_CENTER, screen_topleft, screen_botright, SCREEN_CENTER, 0.6f);
            camera.focus = ARENA_CENTER;

            input.Controllers[0].ControllerIndex = 0;
            wave_num = 1;

            save_scoreboard = false;

            m_sync_manager = new OnlineDataSyncManager(0, this);

            this.Components.Add(m_sync_manager);

            base.Initialize();
        }
        #endregion Initialization

        #region Content

        /// <summary>
        /// Loads every texture, fixes the corner origins and creates the render targets that Draw
        /// needs. refraction_target and normal_target match the viewport and discard their contents
        /// when rebound; each frame clears and redraws both before use. previous_frame and
        /// frame_target share the back buffer's size and format, which is needed because
        /// ResolveFrame swaps them every frame.
        /// </summary>
        protected override void LoadContent() {
            // Create a new SpriteBatch, which can be used to draw textures.
            sprite_batch = new SpriteBatch(GraphicsDevice);

            // Load assets
            for (int i = 0; i < (int)TextureList.NUM_TEXTURELIST; i++) {
                LoadTexture(i);
            }

            // A zero origin makes DrawCorner's point both the texture's top-left corner and the
            // pivot of its rotation. One texture rotated by 180, 270, 0 and 90 degrees therefore
            // covers all four rounded corners.
            texture_centers[(int)TextureList.CORNER_CURVE] = Vector2.Zero;
            texture_centers[(int)TextureList.CORNER_CURVE_BACK] = Vector2.Zero;


            refraction_effect = this.Content.Load<Effect>("Refraction");

            refraction_target = new RenderTarget2D(
                graphics.GraphicsDevice,
                graphics.GraphicsDevice.Viewport.Width,
                graphics.GraphicsDevice.Viewport.Height, false,
                SurfaceFormat.Color, DepthFormat.None,
                graphics.GraphicsDevice.PresentationParameters.MultiSampleCount, RenderTargetUsage.DiscardContents);

            normal_target = new RenderTarget2D(
                graphics.GraphicsDevice,
                graphics.GraphicsDevice.Viewport.Width,
                graphics.GraphicsDevice.Viewport.Height, false,
                SurfaceFormat.Color, DepthFormat.None,
                graphics.GraphicsDevice.PresentationParameters.MultiSampleCount, RenderTargetUsage.DiscardContents);

            int width = GraphicsDevice.PresentationParameters.BackBufferWidth;
            int height = GraphicsDevice.PresentationParameters.BackBufferHeight;
            SurfaceFormat format = GraphicsDevice.PresentationParameters.BackBufferFormat;

            previous_frame = new RenderTarget2D(
                    graphics.GraphicsDevice,
                    graphics.GraphicsDevice.Viewport.Width,
                    graphics.GraphicsDevice.Viewport.Height, false,
                    graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.None);
            frame_target = new RenderTarget2D(graphics.GraphicsDevice, width, height, false, format, DepthFormat.None);

            small_font = Content.Load<SpriteFont>("SmallFont");
            large_font = Content.Load<SpriteFont>("LargeFont");

        }

        protected override void UnloadContent() {
        }
        #endregion Content

        #region Update

        /// <summary>
        /// Applies the pending state. While the window is inactive it only counts inactivity. When
        /// active, it updates audio, refreshes trial status outside the start screen and runs
        /// exactly one state's update. It then sets the sync manager's SLEEP_DURATION to 150 during
        /// live play and to 4 otherwise, and ducks the music during pauses and the post-death wait.
        /// </summary>
        protected override void Update(GameTime gameTime) {
            game_state = next_game_state;

            if (this.IsActive) {
                active_wait = 0;

                audio.Update(gameTime);

                if (game_state != GameState.GS_START) {
                    // The trial flag still being set while Guide reports the full game means the
                    // game has just left trial mode. That starts the save device flow.
                    // InitializeSaveLoad returns false only in trial mode, so here it succeeds,
                    // the flag clears and all five challenges unlock.
                    if (Guide.IsTrialMode) {
                        trial_mode = true;
                    }
                    else {
                        if (trial_mode) {
                            if (InitializeSaveLoad()) {
                                trial_mode = false;

                                stats.high_challenge_unlocked = 4;
                            }
                        } else {
                            trial_mode = false;
                        }
                    }
                }

                switch (game_state) {
                    case GameState.GS_START: StartUpdate(); break;
                    case GameState.GS_MAIN_MENU: MainMenuUpdate(); break;
                    case GameState.GS_CHALLENGE_SELECT: ChallengeSelectUpdate(); break;
                    case GameState.GS_WAVES_SELECT: WaveSelectUpdate(); break;
                    case GameState.GS_DIFFICULTY_SELECT: DifficultySelectUpdate(); break;
                    case GameState.GS_GAMEPLAY: GameplayUpdate(); break;
                    case GameState.GS_ENDING: EndingUpdate(); break;
                }

                if ((game_state != GameState.GS_GAMEPLAY) || paused) {
                    if (m_sync_manager != null) {
                        m_sync_manager.SLEEP_DURATION = 4;
                    }
                }
                else {
                    if (m_sync_manager != null) {
                        m_sync_manager.SLEEP_DURATION = 150;
                    }
                }

                if (game_state == GameState.GS_GAMEPLAY &&
                    (paused || sub_state == (int)GameSubState.RESPAWN_WAIT)) {
                    // Lowers music_volume by 5/60 per update while paused or waiting to respawn,
                    // silencing full volume in 12 updates.
                    music_volume = Math.Max(0f, music_volume - (5.0f / 60.0f));
                }
            } else {
                active_wait++;

                // From the seventh inactive update in a row on, music is silenced, vibration stops
                // and a run in progress pauses; menus are not paused.
                if (active_wait > 6) {
                    music_volume = 0f;

                    input.SetControllerVibration(0, 0.0f, 0.0f);

                    if (game_state == GameState.GS_GAMEPLAY) {
                        paused = true;
                    }
                }
            }


            base.Update(gameTime);
        }

        // Game states
        public void StartUpdate() {
            // Title screen in three steps. Step 0 creates the two logo elements if they are
            // absent, the Press Start text and the menu music request. Step 1 waits for Start,
            // then dismisses the text and begins loading. Step 2 holds for half a second before
            // moving to the main menu. MenuUpdate runs on every call, including the one that
            // changes state.
            Vector2 temp_pos = SCREEN_CENTER;
            state_timer += FRAMETIME;

            switch (sub_state) {
                case 0:
                    temp_pos = SCREEN_CENTER - (Vector2.UnitY * 220f);

                    // These existence checks let the logo elements carry over into the main menu,
                    // which runs identical checks, instead of being created twice.
                    if (!ui_manager[1].TypeExists(UIElementType.BRIVOLORS)) {
                        ui_manager[1].CreateUIElement(temp_pos, UIManager.SORT_MEDIUM1, UIElementType.BRIVOLORS);
                    }

                    temp_pos = SCREEN_CENTER - (Vector2.UnitY * 120f) + (Vector2.UnitX * 40f);

                    if (!ui_manager[1].TypeExists(UIElementType.FIREBALL)) {
                        ui_manager[1].CreateUIElement(temp_pos, UIManager.SORT_HIGH1, UIElementType.FIREBALL);
                    }

                    temp_pos = SCREEN_CENTER + (Vector2.UnitY * 140f);

                    start_ui = ui_manager[1].CreateUIElement(temp_pos, UIManager.SORT_HIGH1, UIElementType.JUST_TEXT, "Press Start");

                    PlayMusicTrack((int)MusicType.MENU);
                    sub_state = 1;
                    break;

                case 1:
                    if (input.PushedStart()) {
                        ui_manager[1].ui_element[start_ui].anim_state3 = 1f;
                        ui_manager[1].DestroyType(UIElementType.JUST_TEXT);
                        sub_state = 2;
                        state_timer = 0f;

                        audio.PlayCue("ui_select");

                        // Starts the storage device prompt and the load; in trial mode it starts
                        // the online sync directly instead and returns false.
                        InitializeSaveLoad();
                    }
                    break;

                case 2:
                    if (state_timer > 0.5f) {
                        next_game_state = GameState.GS_MAIN_MENU;
                        sub_state = 0;
                        state_timer = 0;
                        menu_selection = 0;
                    }

                    break;
            }

            MenuUpdate();
        }

        /// <summary>
        /// Copies the first page of each online list into the flat global arrays in stats, where
        /// entry i of board l sits at l * MAX_GLOBALS + i. Only min(list size, MAX_GLOBALS) entries
        /// are copied per board, so slots past that keep older values. It runs on the save thread
        /// and reuses the temp_scores buffer.
        /// </summary>
        public void StoreGlobalScores() {
            for (int l = 0; l < BrivoLor.SCOREBOARDS; l++) {
                top_scores.fillPageFromFullList(l, 0, temp_scores);

                int c = Math.Min(top_scores.getFullListSize(l), GameSaveData.MAX_GLOBALS);

                for (int i = 0; i < c; i++) {
                    stats.global_scores[l * GameSaveData.MAX_GLOBALS + i] = temp_scores[i].Score;
                    stats.global_combos[l * GameSaveData.MAX_GLOBALS + i] = temp_scores[i].Combo;
                    stats.global_names[l * GameSaveData.MAX_GLOBALS + i] = temp_scores[i].Gamertag;
                }
            }
        }

        /// <summary>
        /// Rebuilds the online lists from the saved global arrays. Each board is read from the
        /// front, and reading stops at its first score of zero or less because i is pushed to the
        /// loop limit; saved boards are therefore expected to be packed with no gaps. It ends by
        /// starting the online sync for controller 0.
        /// </summary>
        public void LoadGlobalScores() {
            for (int l = 0; l < BrivoLor.SCOREBOARDS; l++) {
                for (int i = 0; i < GameSaveData.MAX_GLOBALS; i++) {
                    if (stats.global_scores[l * GameSaveData.MAX_GLOBALS + i] > 0) {
                        TopScoreEntry entry = new TopScoreEntry("", 0L, 0);
                        entry.Gamertag = stats.global_names[l * GameSaveData.MAX_GLOBALS + i];
                        entry.Score = stats.global_scores[l * GameSaveData.MAX_GLOBALS + i];
                        entry.Combo = stats.global_combos[l * GameSaveData.MAX_GLOBALS + i];

                        top_scores.AddEntryRaw(l, entry);
                    }
                    else {
                        i = GameSaveData.MAX_GLOBALS;
                    }
                }
            }
            StartODS((PlayerIndex)input.Controllers[0].ControllerIndex);
        }

        /// <summary>
        /// Sets player_name from the profile at pi, or to "Fireball" without one. It starts the
        /// sync manager with that profile and top_scores only outside trial mode, and only for a
        /// profile signed in to Live with both AllowOnlineSessions and AllowTradeContent.
        /// </summary>
        public void StartODS(PlayerIndex pi) {
            SignedInGamer gamer = Gamer.SignedInGamers[pi];

            if (gamer != null) {
                player_name = gamer.Gamertag;
            }
            else {
                player_name = "Fireball";
            }

            if (!Guide.IsTrialMode) {
                if (gamer != null) {
                    if (gamer.IsSignedInToLive) {
                        if (gamer.Privileges.AllowOnlineSessions) {
                            if (gamer.Privileges.AllowTradeContent) {
                                m_sync_manager.start(gamer, top_scores);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scratch page buffer for StoreGlobalScores, sized to one full board.
        /// </summary>
        private TopScoreEntry[] temp_scores = new TopScoreEntry[GameSaveData.MAX_GLOBALS];

        // Game states
        public void MainMenuUpdate() {
            // Main menu in three steps: step 0 builds the screen, step 1 runs one of three pages
            // chosen by menu_state, and step 2 waits to exit. The four options are wave mode,
            // challenges, how to play and quit; both mode options flush a pending save before
            // leaving.
            Vector2 temp_pos = Vector2.Zero;
            state_timer += FRAMETIME;

            switch (sub_state) {
                case 0:
                    temp_pos = SCREEN_CENTER - Vector2.UnitY * 220f;

                    if (!ui_manager[1].TypeExists(UIElementType.BRIVOLORS)) {
                        ui_manager[1].CreateUIElement(temp_pos, UIManager.SORT_MEDIUM1, UIElementType.BRIVOLORS);
                    }

                    temp_pos = SCREEN_CENTER - Vector2.UnitY * 120f + Vector2.UnitX * 40f;

                    if (!ui_manager[1].TypeExists(UIElementType.FIREBALL)) {
                        ui_manager[1].CreateUIElement(temp_pos, UIManager.SORT_HIGH1, UIElementType.FIREBALL);
                    }

                    temp_pos = SCREEN_CENTER - Vector2.UnitY * 10f;

                    menu_ui = ui_manager[1].CreateUIElement(temp_pos, UIManager.SORT_MEDIUM1, UIElementType.MAIN_MENU);

                    player_manager.num_players = 1;

                    sub_state = 1;
                    menu_state = 0;
                    menu_selection = 0;

                    PlayMusicTrack((int)MusicType.MENU);

                    // The results are discarded; these calls are made only for their effect on the
                    // input handler before the menu starts reading presses.
                    input.SoloPushedBack();
                    input.SoloPushedStart();
                    input.SoloPushedDown();
                    input.SoloPushedUp();
                    break;

                case 1:
                    switch (menu_state) {
                        case 0:
                            if (input.SoloPushedUp()) {
                                // Adding 3 modulo 4 steps back with wrap-around, so from 0 the
                                // selection goes to 3.
                                menu_selection = (menu_selection + 3) % 4;
                                audio.PlayCue("ui_move");
                            }
                            else if (input.SoloPushedDown()) {
                                menu_selection = (menu_selection + 1) % 4;
                                audio.PlayCue("ui_move");
                            }
                            else if (input.AnyPlayerPushedX(1)) {
                                if (trial_mode) {
                                    MaybeBuyGame(input.Controllers[0].ControllerIndex);
                                }
                            }
                            else if (input.SoloPushedStart()) {
                                switch (menu_selection) {
                                    case 0:
                                        wave_num = 1;
                                        sub_state = 0;
                                        state_timer = 0f;

                                        ui_manager[1].DestroyAll();

                                        next_game_state = GameState.GS_WAVES_SELECT;
                                        audio.PlayCue("ui_select");

                                        MaybeSaveScoreboard();
                                        break;
                                    case 1:
                                        challenge = 0;
                                        sub_state = 0;
                                        state_timer = 0f;

                                        ui_manager[1].DestroyAll();

                                        next_game_state = GameState.GS_CHALLENGE_SELECT;
                                        audio.PlayCue("ui_select");

                                        MaybeSaveScoreboard();
                                        break;
                                    case 2:
                                        menu_state = 1;
                                        ui_manager[1].DestroyAll();
                                        ui_manager[1].CreateUIElement(SCREEN_CENTER, UIManager.SORT_HIGH3, UIElementType.HOW_TO_PLAY);
                                        how_to_play_stage = 0;

                                        audio.PlayCue("ui_select");
                                        break;
                                    case 3:
                                        ui_manager[1].DestroyAll();
                                        // Quitting: a pending save is started and done_saving
                                        // cleared, so step 2 waits for the save thread. Without a
                                        // pending save, exit can proceed after the half-second
                                        // hold.
                                        if (save_scoreboard) {
                                            done_saving = false;

                                            save_scoreboard = false;
                                            SaveToDevice();
                                        }
                                        else {
                                            done_saving = true;
                                        }
                                        audio.PlayCue("ui_select");

                                        sub_state = 2;
                                        state_timer = 0f;
                                        break;
                                }
                            }

                            break;

                        case 1:
                            if (input.SoloPushedStart()) {
                                menu_state = 2;
                                how_to_play_stage = 1;
                                audio.PlayCue("ui_select");
                            }
                            break;

                        case 2:
                            if (input.SoloPushedStart()) {
                                sub_state = 0;
                                ui_manager[1].DestroyAll();

                                MaybeSaveScoreboard();

                                audio.PlayCue("ui_select");
                            }
                            else if (input.SoloPushedBack()) {
                                how_to_play_stage = 0;
                                menu_state = 1;
                                audio.PlayCue("ui_back");
                            }

                            break;
                    }

                    break;

                case 2:
                    // Once the save is done and half a second has passed, the sync manager is
                    // stopped with a callback that exits. The stop call repeats on each update
                    // until the game exits. After four seconds the game exits anyway, whether or
                    // not the save or the stop has reported back.
                    if (done_saving && state_timer > 0.5f) {
                        if (m_sync_manager != null) {
                            m_sync_manager.stop(delegate{Exit();});
                        }
                        else {
                            Exit();
                        }
                    }

                    if (state_timer > 4f) {
                        Exit();
                    }
                    break;
            }

            // After five minutes on this menu with a pending save, saves and restarts the timer.
            state_timer = MaybeSaveScoreboardTimer(state_timer);

            MenuUpdate();
        }

        /// <summary>
        /// Returns 0 when it saves and the timer unchanged otherwise; callers must assign the
        /// result back to state_timer.
        /// </summary>
        public float MaybeSaveScoreboardTimer(float state_timer) {
            if (state_timer > 300f && save_scoreboard) {
                save_scoreboard = false;
                SaveToDevice();

                return 0f;
            }
            else {
                return state_timer;
            }
        }

        public void MaybeSaveScoreboard() {
            if (save_scoreboard) {
                save_scoreboard = false;
                SaveToDevice();
            }
        }

        /// <summary>
        /// First decides which boards may be shown. Trial mode forces local. Otherwise, a profile
        /// signed in to Live with AllowTradeContent allows online boards and sets allow_filter, and
        /// anything else forces local and clears allow_filter; in trial mode allow_filter keeps its
        /// previous value. It then fills the ten display rows for page page of board sb and returns
        /// allow_filter, which callers use to choose the success or failure sound.
        /// </summary>
        public bool LoadSBData(int page, int sb) {
            SignedInGamer gamer = Gamer.SignedInGamers[(PlayerIndex)input.Controllers[0].ControllerIndex];

            if (Guide.IsTrialMode) {
                sb_state = 0;
            }
            else {
                if ((gamer != null) && gamer.IsSignedInToLive) {
                    if (gamer.Privileges.AllowTradeContent) {
                        allow_filter = true;
                    }
                    else {
                        sb_state = 0;
                        allow_filter = false;
                    }
                }
                else {
                    sb_state = 0;
                    allow_filter = false;
                }
            }

            switch (sb_state) {
                case 0:
                    for (int i = 0; i < 10; i++) {
                        // Local rows are read straight from the flat arrays: board 2, page 1, row
                        // 3 shows rank 14 from index 2 * MAX_LOCALS + 13. page * 10 + 9 must stay
                        // below MAX_LOCALS.
                        sb_rank[i] = (page * 10) + i + 1;
                        sb_scores[i] = stats.local_scores[(sb * GameSaveData.MAX_LOCALS) + (page * 10) + i];
                        sb_combos[i] = stats.local_combos[(sb * GameSaveData.MAX_LOCALS) + (page * 10) + i];
                        sb_names[i] = stats.local_names[(sb * GameSaveData.MAX_LOCALS) + (page * 10) + i];
                    }
                    break;
                case 1:
                case 2:
                    TopScoreEntry[] entries = new TopScoreEntry[10];

                    if (sb_state == 1) {
                        top_scores.fillPageFromFilteredList(sb, page, entries, gamer);
                    }
                    else {
                        top_scores.fillPageFromFullList(sb, page, entries);
                    }

                    // Slots that the fill did not set stay null, and those rows are blanked with
                    // rank -1.
                    for (int i = 0; i < 10; ++i) {
                        if (entries[i] != null) {
                            sb_rank[i] = entries[i].RankAtLastPageFill;
                            sb_scores[i] = entries[i].Score;
                            sb_combos[i] = entries[i].Combo;
                            sb_names[i] = entries[i].Gamertag;
                        }
                        else {
                            sb_rank[i] = -1;
                            sb_scores[i] = 0;
                            sb_combos[i] = 0;
                            sb_names[i] = "";
                        }
                    }
                    break;
            }

            return allow_filter;
        }

        /// <summary>
        /// Jumps the online board to the page that holds the player's own entry and fills the rows
        /// as LoadSBData does; when only local boards are available it just plays the failure
        /// sound. Outside trial mode a missing profile forces sb_state to 0, so gamer is non-null
        /// whenever cases 1 and 2 run.
        /// </summary>
        public void LoadSBDataMyGamertag(int sb) {
            SignedInGamer gamer = Gamer.SignedInGamers[(PlayerIndex)input.Controllers[0].ControllerIndex];

            if (Guide.IsTrialMode) {
                sb_state = 0;
            }
            else {
                if ((gamer == null) || !gamer.IsSignedInToLive || !gamer.Privileges.AllowTradeContent) {
                    sb_state = 0;
                }
            }

            switch (sb_state) {
                case 0:
                    audio.PlayCue("ui_fail");
                    break;
                case 1:
                case 2:
                    TopScoreEntry[] entries = new TopScoreEntry[10];

                    if (sb_state == 1) {
                        sb_page = top_scores.fillPageThatContainsGamertagFromFilteredList(sb, entries, gamer);
                    }
                    else {
                        sb_page = top_scores.fillPageThatContainsGamertagFromFullList(sb, entries, gamer.Gamertag);
                    }

                    for (int i = 0; i < 10; ++i) {
                        if (entries[i] != null) {
                            sb_rank[i] = entries[i].RankAtLastPageFill;
                            sb_scores[i] = entries[i].Score;
                            sb_combos[i] = entries[i].Combo;
                            sb_names[i] = entries[i].Gamertag;
                        }
                        else {
                            sb_rank[i] = -1;
                            sb_scores[i] = 0;
                            sb_combos[i] = 0;
                            sb_names[i] = "";
                        }
                    }

                    audio.PlayCue("ui_move_minor");
                    break;
            }

            return;
        }

        /// <summary>
        /// Wave select in three steps: step 0 builds the screen and loads page 0 of board 0, step 1
        /// handles input, and step 2 moves to the difficulty screen. Start sets challenge to -1,
        /// which marks the coming run as wave mode.
        /// </summary>
        public void WaveSelectUpdate() {
            Vector2 temp_pos = SCREEN_CENTER;
            state_timer += FRAMETIME;

            switch (sub_state) {
                case 0:
                    if (menu_selection < 0 || menu_selection > stats.high_wave_unlocked) {
                        menu_selection = 0;
                    }

                    ui_manager[1].CreateUIElement(temp_pos, UIManager.SORT_HIGH1, UIElementType.WAVE_SELECT);
                    sub_state = 1;

                    PlayMusicTrack((int)MusicType.MENU);

                    sb_page = 0;

                    // The range check above runs first, but menu_selection is then taken from
                    // wave_num, so the screen opens on the last wave played or picked.
                    menu_selection = wave_num - 1;

                    LoadSBData(sb_page, 0);

                    break;
                case 1:
                    if (input.SoloPushedUp()) {
                        SelectNextWave(true);
                        audio.PlayCue("ui_move");
                    }
                    else if (input.SoloPushedDown()) {
                        SelectNextWave(false);
                        audio.PlayCue("ui_move");
                    }
                    else if (input.SoloPushedStart()) {
                        challenge = -1;
                        wave_num = menu_selection + 1;

                        sub_state = 2;
                        audio.PlayCue("ui_select");
                    }
                    else if (input.SoloPushedBack()) {
                        next_game_state = GameState.GS_MAIN_MENU;
                        sub_state = 0;
                        state_timer = 0f;

                        audio.PlayCue("ui_back");

                        ui_manager[1].DestroyAll();

                        MaybeSaveScoreboard();
                    }
                    else if (input.Controllers[0].ButtonLT == 1) {
                        NextScoreboardPage(true, 0);
                        LoadSBData(sb_page, 0);

                        audio.PlayCue("ui_move_minor");
                    }
                    else if (input.Controllers[0].ButtonRT == 1) {
                        NextScoreboardPage(false, 0);
                        LoadSBData(sb_page, 0);

                        audio.PlayCue("ui_move_minor");
                    }
                    else if (input.Controllers[0].ButtonX == 1) {
                        if (trial_mode) {
                            temp_pos = SCREEN_CENTER + Vector2.UnitY * 218f;
                            int ui = ui_manager[1].CreateUIElement(temp_pos, UIManager.SORT_HIGH3, UIElementType.JUST_TEXT, "FULL GAME ONLY");

                            if (ui > -1) {
                                ui_manager[1].ui_element[ui].death_timer = 2.5f;
                            }

                            audio.PlayCue("ui_fail");
                        }
                        else {
                            // X cycles the board through local, friends, global and back to local,
                            // and always returns to page 0.
                            sb_state = (sb_state + 1) % 3;
                            sb_page = 0;

                            if (LoadSBData(sb_page, 0)) {
                                audio.PlayCue("ui_select");
                            }
                            else {
                                audio.PlayCue("ui_fail");
                            }
                        }
                    }
                    else if (input.Controllers[0].ButtonY == 1) {
                        LoadSBDataMyGamertag(0);
                    }

                    if (input.Controllers[0].ButtonRB > 0) {
                        show_challenge_info = true;
                    }
                    else {
                        show_challenge_info = false;
                    }

                    break;
                case 2:
                    // state_timer was already advanced at the top of this call and was not reset
                    // by Start, so the move happens on the update after Start.
                    if (state_timer > 0f) {
                        next_game_state = GameState.GS_DIFFICULTY_SELECT;
                        sub_state = 0;
                        state_timer = 0f;

                        ui_manager[1].DestroyAll();

                        MaybeSaveScoreboard();
                    }
                    break;
            }

            state_timer = MaybeSaveScoreboardTimer(state_timer);
            MenuUpdate();
        }

        /// <summary>
        /// Moves sb_page by one page, wrapping around a page count rounded up from the number of
        /// entries. 23 entries give (23 + 9) / 10 = 3 pages, and going back from page 0 lands on
        /// page 2. An empty board still counts as one page, so the page stays 0.
        /// </summary>
        public void NextScoreboardPage(bool prev, int sb) {
            int page_count = 1;

            switch (sb_state) {
                case 0:
                    // Local boards count entries up to the worst-ranked score in stats; friends
                    // and global both use the full list's length.
                    page_count = Math.Max(1, (stats.GetWorstScoreRank(sb) + (9)) / 10);
                    break;

                case 1:
                case 2:
                    page_count = Math.Max(1, (top_scores.getFullListSize(sb) + (9)) / 10);
                    break;
            }

            if (prev) {
                sb_page = ((sb_page + (page_count - 1)) % page_count);
            }
            else {
                sb_page = (sb_page + 1) % page_count;
            }
        }

        /// <summary>
        /// Steps the wave selection through eight entries with wrap-around, recursing past any
        /// index above high_wave_unlocked. That value is a zero-based index, while a completed wave
        /// stores its 1-based number, so finishing wave 3 stores 3 and unlocks index 3, which is
        /// wave 4. With high_wave_unlocked 2 and selection 0, stepping back recurses through 7, 6,
        /// 5, 4 and 3 before stopping at 2. The recursion stops at any index at or below
        /// high_wave_unlocked, and index 0 always qualifies while that value is not negative.
        /// </summary>
        public void SelectNextWave(bool prev) {
            if (prev) {
                menu_selection = (menu_selection + 7) % 8;
            }
            else {
                menu_selection = (menu_selection + 1) % 8;
            }

            if (menu_selection > stats.high_wave_unlocked) {
                SelectNextWave(prev);
            }
        }

        /// <summary>
        /// Challenge select. Step 0 clears practice, resets the unlock level to 0 in trial and to
        /// all challenges otherwise, clamps the stored challenge, and loads both the first board
        /// page and each challenge's best score. Moving the selection reloads page 0 of the new
        /// challenge's board. Start goes straight to gameplay on the next update, skipping the
        /// difficulty screen, with a background flash and the pause cleared.
        /// </summary>
        public void ChallengeSelectUpdate() {
            Vector2 temp_pos = SCREEN_CENTER;
            state_timer += FRAMETIME;

            switch (sub_state) {
                case 0:
                    practice = false;

                    if (trial_mode) {
                        stats.high_challenge_unlocked = 0;
                    }
                    else {
                        stats.high_challenge_unlocked = BrivoLor.CHALLENGES - 1;
                    }

                    if (challenge < 0) {
                        challenge = 0;
                    }

                    menu_selection = challenge;

                    if (menu_selection < 0 || menu_selection > stats.high_challenge_unlocked) {
                        menu_selection = 0;
                    }

                    ui_manager[1].CreateUIElement(temp_pos, UIManager.SORT_HIGH1, UIElementType.CHALLENGE_SELECT);
                    sub_state = 1;

                    PlayMusicTrack((int)MusicType.MENU);

                    sb_page = 0;

                    LoadSBData(sb_page, menu_selection + 1);

                    LoadChallengeScores();

                    break;
                case 1:
                    if (input.SoloPushedUp()) {
                        SelectNextChallenge(true);

                        sb_page = 0;
                        LoadSBData(sb_page, menu_selection + 1);

                        audio.PlayCue("ui_move");
                    }
                    else if (input.SoloPushedDown()) {
                        SelectNextChallenge(false);

                        sb_page = 0;
                        LoadSBData(sb_page, menu_selection + 1);

                        audio.PlayCue("ui_move");
                    }
                    else if (input.SoloPushedStart()) {
                        challenge = menu_selection;

                        sub_state = 2;
                        audio.PlayCue("ui_select");
                    }
                    else if (input.SoloPushedBack()) {
                        next_game_state = GameState.GS_MAIN_MENU;
                        sub_state = 0;
                        state_timer = 0f;

                        audio.PlayCue("ui_back");

                        ui_manager[1].DestroyAll();

                        MaybeSaveScoreboard();
                    }
                    else if (input.Controllers[0].ButtonLT == 1) {
                        NextScoreboardPage(true, menu_selection + 1);
                        LoadSBData(sb_page, menu_selection + 1);

                        audio.PlayCue("ui_move_minor");
                    }
                    else if (input.Controllers[0].ButtonRT == 1) {
                        NextScoreboardPage(false, menu_selection + 1);
                        LoadSBData(sb_page, menu_selection + 1);

                        audio.PlayCue("ui_move_minor");
                    }
                    else if (input.Controllers[0].ButtonX == 1) {
                        if (trial_mode) {
                            temp_pos = SCREEN_CENTER + Vector2.UnitY * 218f;
                            int ui = ui_manager[1].CreateUIElement(temp_pos, UIManager.SORT_HIGH3, UIElementType.JUST_TEXT, "FULL GAME ONLY");

                            if (ui > -1) {
                                ui_manager[1].ui_element[ui].death_timer = 2.5f;
                            }

                            audio.PlayCue("ui_fail");
                        }
                        else {
                            sb_state = (sb_state + 1) % 3;
                            sb_page = 0;

                            if (LoadSBData(sb_page, menu_selection + 1)) {
                                audio.PlayCue("ui_select");
                            }
                            else {
                                audio.PlayCue("ui_fail");
                            }
                        }
                    }
                    else if (input.Controllers[0].ButtonY == 1) {
                        LoadSBDataMyGamertag(menu_selection + 1);
                    }

                    if (input.Controllers[0].ButtonRB > 0) {
                        show_challenge_info = true;
                    }
                    else {
                        show_challenge_info = false;
                    }

                    break;
                case 2:
                    if (state_timer > 0f) {
                        next_game_state = GameState.GS_GAMEPLAY;
                        sub_state = 0;
                        state_timer = 0f;

                        bg_flash = 1.0f;
                        paused = false;

                        ui_manager[1].DestroyAll();

                        MaybeSaveScoreboard();
                    }
                    break;
            }

            state_timer = MaybeSaveScoreboardTimer(state_timer);
            MenuUpdate();
        }

        /// <summary>
        /// The same wrap-around walk as SelectNextWave over CHALLENGES entries. Adding CHALLENGES -
        /// 1 steps back, so from 0 the selection goes to 4, then recursion skips anything above
        /// high_challenge_unlocked.
        /// </summary>
        public void SelectNextChallenge(bool prev) {
            if (prev) {
                menu_selection = (menu_selection + (BrivoLor.CHALLENGES - 1)) % BrivoLor.CHALLENGES;
            }
            else {
                menu_selection = (menu_selection + 1) % BrivoLor.CHALLENGES;
            }

            if (menu_selection > stats.high_challenge_unlocked) {
                SelectNextChallenge(prev);
            }
        }

        /// <summary>
        /// Two-option screen where 1 - menu_selection flips between 0 and 1 in either direction.
        /// Start sets practice when the second option is chosen, and step 2 starts gameplay on the
        /// very next update without a timer check. Back returns to wave select with the selection
        /// set back to the current wave.
        /// </summary>
        public void DifficultySelectUpdate() {
            Vector2 temp_pos = SCREEN_CENTER;

            state_timer += FRAMETIME;

            switch (sub_state) {
                case 0:
                    menu_selection = 0;

                    ui_manager[1].CreateUIElement(temp_pos, UIManager.SORT_HIGH1, UIElementType.DIFFICULTY_SELECT);
                    sub_state = 1;
                    break;
                case 1:
                    if (input.SoloPushedUp()) {
                        menu_selection = 1 - menu_selection;

                        audio.PlayCue("ui_move");
                    }
                    else if (input.SoloPushedDown()) {
                        menu_selection = 1 - menu_selection;

                        audio.PlayCue("ui_move");
                    }
                    else if (input.SoloPushedBack()) {
                        sub_state = 0;
                        state_timer = 0f;

                        menu_selection = wave_num - 1;

                        ui_manager[1].DestroyAll();

                        next_game_state = GameState.GS_WAVES_SELECT;
                        audio.PlayCue("ui_back");

                        MaybeSaveScoreboard();
                    }
                    else if (input.SoloPushedStart()) {
                        practice = (menu_selection == 1);

                        sub_state = 2;
                        audio.PlayCue("ui_select");
                    }
                    break;
                case 2:
                    next_game_state = GameState.GS_GAMEPLAY;
                    sub_state = 0;
                    state_timer = 0f;

                    bg_flash = 1.0f;
                    paused = false;

                    ui_manager[1].DestroyAll();

                    MaybeSaveScoreboard();
                    break;
            }

            MenuUpdate();
        }

        /// <summary>
        /// Ending in four steps. Step 0 clears the UI, requests the ending music and flashes, then
        /// jumps straight to step 2; there is no step 1. Step 2 queues every credit element in one
        /// update, and step 3 waits until all of them have had time to play. Step 4 fades for one
        /// second, then returns to wave select for wave mode or to challenge select otherwise.
        /// </summary>
        public void EndingUpdate() {
            Vector2 temp_pos = SCREEN_CENTER;
            state_timer += FRAMETIME;

            switch (sub_state) {
                case 0:
                    ui_manager[1].DestroyAll();
                    sub_state = 2;
                    state_timer = 0f;

                    PlayMusicTrack((int)MusicType.ENDING);

                    ending_fade = 0f;
                    bg_flash = 1f;
                    break;
                case 2:
                    credit_timer = 0f;

                    // The delays add up in credit_timer to 0, 1.5, 6, 7.5, 12, 13.5, 15, 16.5 and
                    // 21, then five more at 1.5 each up to 28.5, and the last line at 33, so step
                    // 3 waits until state_timer passes 40.
                    AddCredit("BRIVOLORS", 0f);

                    AddCreditTitle("Fireball", 1.5f);

                    AddCreditTitle("Developed by", 4.5f);
                    AddCredit("Sam Fenwick", 1.5f);

                    AddCreditTitle("Special Thanks", 4.5f);
                    AddCredit("Rosa, Ilse, and Greta", 1.5f);
                    AddCredit("Tobias Wren", 1.5f);
                    AddCredit("Marcus Hale", 1.5f);

                    AddCreditTitle("Playtesters", 4.5f);
                    AddCredit("Eli Fenwick", 1.5f);
                    AddCredit("Rosa Fenwick", 1.5f);
                    AddCredit("Paul Ostrow", 1.5f);
                    AddCredit("T Lindqvist", 1.5f);
                    AddCredit("Victor Brandt", 1.5f);

                    AddCredit("Thanks for Playing!", 4.5f);


                    sub_state = 3;
                    state_timer = 0f;
                    break;
                case 3:
                    if (state_timer > credit_timer + 7f) {
                        sub_state = 4;
                        state_timer = 0f;

                        ui_manager[1].DestroyAll();
                    }
                    break;
                case 4:
                    ending_fade = Math.Max(0f, 1f - ending_fade);
                    // fade_fill follows state_timer from 0 to 1 over the final second.
                    fade_fill = state_timer;

                    if (state_timer >= 1f) {
                        if (challenge < 0) {
                            next_game_state = GameState.GS_WAVES_SELECT;
                        }
                        else {
                            next_game_state = GameState.GS_CHALLENGE_SELECT;
                        }
                        sub_state = 0;
                        bg_flash = 1.0f;
                    }
                    break;
            }

            // Start skips the rest of the credits. This check comes after the switch, so step 3's
            // own wait has already run for this update.
            if (input.SoloPushedStart() && sub_state == 3) {
                state_timer = 0f;
                sub_state = 4;

                ui_manager[1].DestroyAll();
            }

            MenuUpdate();
        }

        /// <summary>
        /// Adds delay to the running credit time and stamps the new element with it in anim_state4,
        /// with a death_timer eight seconds later. Because each element carries its own time, the
        /// whole list can be created at once at the same position. It differs from AddCredit only
        /// in the element type.
        /// </summary>
        public void AddCreditTitle(string s, float delay) {
            credit_timer += delay;

            int ui = ui_manager[1].CreateUIElement(SCREEN_CENTER + Vector2.UnitY * 200f, UIManager.SORT_HIGH2, UIElementType.CREDIT_TITLE, s);
            ui_manager[1].ui_element[ui].anim_state4 = credit_timer;
            ui_manager[1].ui_element[ui].death_timer = credit_timer + 8f;
        }

        public void AddCredit(string s, float delay) {
            credit_timer += delay;

            int ui = ui_manager[1].CreateUIElement(SCREEN_CENTER + Vector2.UnitY * 200f, UIManager.SORT_HIGH2, UIElementType.CREDIT, s);
            ui_manager[1].ui_element[ui].anim_state4 = credit_timer;
            ui_manager[1].ui_element[ui].death_timer = credit_timer + 8f;
        }

        /// <summary>
        /// Per-frame work shared by all menu screens. Particles are destroyed on every menu frame,
        /// so nothing from a finished run survives into the menus.
        /// </summary>
        public void MenuUpdate() {
            // Input
            input.Update();

            // Camera
            camera.Update();

            // Lots of things, but mostly background effects
            ui_manager[0].Update(true);
            ui_manager[1].Update(true);
            ui_manager[2].Update(true);

            // Clear particles
            for (int i = 0; i < (int)ParticleType.NUM_PARTICLE_TYPES; i++) {
                particle_manager[i].DestroyAll();
            }

            player_manager.UpdateVibration();

            BackgroundUpdate();
        }

        /// <summary>
        /// Clears all UI layers, the entities, the cell grid and the particles, and zeroes the run
        /// counters and recent combos. It leaves wave_num, challenge, player_score, stats and the
        /// music alone, so callers decide what comes next.
        /// </summary>
        public void ResetGameplay(bool all) {
            // Destroy all UI elements
            ui_manager[0].DestroyAll();
            ui_manager[1].DestroyAll();
            ui_manager[2].DestroyAll();

            // Destroy players, enemies and items
            player_manager.DestroyAll();
            enemy_manager.DestroyAll();
            item_manager.DestroyAll();

            // Clear the break cell grid
            cell_manager.ResetCells();

            // Destroy particles
            for (int i = 0; i < (int)ParticleType.NUM_PARTICLE_TYPES; i++) {
                particle_manager[i].DestroyAll();
            }

            enemies_killed = 0;

            score_recent = 0;
            score_total = 0;

            sparks = 0;
            combo_biggest = 0;
            combos_10plus = 0;
            combos_50plus = 0;

            ClearRecentCombos();
        }

        /// <summary>
        /// Runs one frame of a run. The step sequence is NEW_GAME or RESPAWN, then SPAWN_WAVE,
        /// optionally HOW_TO_PLAY, then GAMEPLAY. GAMEPLAY leads either to WAVE_DONE or FINISHED
        /// for a two-second transition, or to PLAYER_DEAD; FINISHED and PLAYER_DEAD both lead to
        /// RESPAWN_WAIT, where the pause menu decides what follows. After the switch the entity
        /// managers update, except during the tutorial. While paused, only the pause menu and the
        /// vibration pause run, and enemies are sorted on every call, paused or not.
        /// </summary>
        public void GameplayUpdate() {
            Vector2 temp_pos = SCREEN_CENTER;

            if (!paused) {
                state_timer += FRAMETIME;

                float temp_f;

                switch (sub_state) {
                    case (int)GameSubState.NEW_GAME:
                    case (int)GameSubState.RESPAWN:
                        bg_rot = 0.0f;
                        // Tutorial rule: it is never shown when in challenge mode with any wave
                        // unlocked, or when past wave 1. Otherwise it is shown the first time this
                        // session, and again on wave 1 of wave mode while nothing is unlocked. So
                        // a first-ever run on wave 1 shows it, and a restart there after wave 1 is
                        // completed does not.
                        if ((challenge > -1 && stats.high_wave_unlocked > 0) || wave_num > 1) {
                            how_to_play = false;
                            showed_how_to_play = true;
                        }
                        else if (!showed_how_to_play) {
                            how_to_play = true;
                        }
                        else if (wave_num == 1 && challenge < 0 && stats.high_wave_unlocked < 1) {
                            how_to_play = true;
                        }
                        else {
                            how_to_play = false;
                        }

                        ResetGameplay(true);

                        spawn_manager.PlayerStart(0.0f, 0.0f, 4);

                        fade_fill = 1.1f;

                        finished = false;

                        LoadGoalScores();

                        if (!how_to_play) {
                            if (challenge < 0) {
                                ui_manager[1].CreateUIElement(SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.LEVEL_UP, "WAVE " + wave_num.ToString());
                            }
                            else {
                                ui_manager[1].CreateUIElement(SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.LEVEL_UP, GetChallengeName(challenge));
                            }

                            // This short hint appears only on a fresh start, not when a wave is
                            // replayed, and disappears after three seconds.
                            if (sub_state == (int)GameSubState.NEW_GAME) {
                                temp_pos.X = 210f;
                                temp_pos.Y = 660f;

                                int temp_ui = ui_manager[1].CreateUIElement(temp_pos, UIManager.SORT_MEDIUM1, UIElementType.JUST_TEXT_MINOR, "RB/LB - Music Track");
                                ui_manager[1].ui_element[temp_ui].death_timer = 3f;
                            }
                        }

                        sub_state = (int)GameSubState.SPAWN_WAVE;
                        break;

                    case (int)GameSubState.SPAWN_WAVE:

                        // Requests the gameplay track, spawns the level at a reset camera scale
                        // and centres the camera on the players. The HUD is created only if
                        // absent: returning here from WAVE_DONE skips ResetGameplay, so the
                        // elements still exist, while a fresh start or respawn has destroyed them.
                        PlayGameplayMusicTrack();

                        temp_wave = wave_num;
                        camera.ResetScale();
                        spawn_manager.SpawnLevel();

                        ResetCameraData();
                        if (how_to_play) {
                            sub_state = (int)GameSubState.HOW_TO_PLAY;
                            how_to_play_stage = 0;
                            showed_how_to_play = true;
                        }
                        else {
                            if (!ui_manager[0].TypeExists(UIElementType.LEVEL_PROGRESS)) {
                                ui_manager[0].CreateUIElement(ARENA_CENTER, UIManager.SORT_LOW1, UIElementType.LEVEL_PROGRESS);
                                ui_manager[1].CreateUIElement(temp_pos - Vector2.UnitY * 300f, UIManager.SORT_LOW1, UIElementType.BOOST_METER);
                                ui_manager[1].CreateUIElement(temp_pos + Vector2.UnitY * 300f, UIManager.SORT_LOW1, UIElementType.SCORE_TOTAL);
                            }

                            sub_state = (int)GameSubState.GAMEPLAY;

                            audio.PlayCue("player_spawn");
                        }
                        break;

                    // The first call creates the overlay and consumes the request. After that,
                    // Start turns page 0 to page 1, and on page 1 it closes the overlay, builds
                    // the HUD, shows the banner and starts play; Back on page 1 returns to page 0.
                    // The entity managers do not update during this step.
                    case (int)GameSubState.HOW_TO_PLAY:
                        if (how_to_play) {
                            how_to_play = false;
                            ui_manager[1].CreateUIElement(SCREEN_CENTER, UIManager.SORT_HIGH3, UIElementType.HOW_TO_PLAY);
                        }
                        else if (input.SoloPushedStart()) {
                            if (how_to_play_stage == 0) {
                                how_to_play_stage = 1;
                                audio.PlayCue("ui_move");
                            }
                            else {
                                ui_manager[1].DestroyType(UIElementType.HOW_TO_PLAY);
                                audio.PlayCue("ui_move");
                                if (!ui_manager[0].TypeExists(UIElementType.LEVEL_PROGRESS)) {
                                    ui_manager[0].CreateUIElement(ARENA_CENTER, UIManager.SORT_LOW1, UIElementType.LEVEL_PROGRESS);
                                    ui_manager[1].CreateUIElement(temp_pos - Vector2.UnitY * 300f, UIManager.SORT_LOW1, UIElementType.BOOST_METER);
                                    ui_manager[1].CreateUIElement(temp_pos + Vector2.UnitY * 300f, UIManager.SORT_LOW1, UIElementType.SCORE_TOTAL);
                                }
                                if (challenge < 0) {
                                    ui_manager[1].CreateUIElement(SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.LEVEL_UP, "WAVE " + wave_num.ToString());
                                }
                                else {
                                    ui_manager[1].CreateUIElement(SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.LEVEL_UP, GetChallengeName(challenge));
                                }

                                sub_state = (int)GameSubState.GAMEPLAY;

                                audio.PlayCue("player_spawn");
                            }
                        } else if (input.SoloPushedBack()) {
                            if (how_to_play_stage == 1) {
                                how_to_play_stage = 0;
                                audio.PlayCue("ui_back");
                            }
                        }
                        break;

                    case (int)GameSubState.GAMEPLAY:
                        wave_timer += FRAMETIME;

                        bool finish = false;
                        // Challenge mode ends on time. c_speed rises linearly with elapsed time
                        // and is passed to the spawn manager on every frame, and the run is
                        // finished when c_timer reaches zero.
                        if (challenge > -1) {
                            c_timer -= FRAMETIME;
                            c_speed = Math.Max(0f, 1f - (c_timer / BrivoLor.CHALLENGE_TIME));
                            spawn_manager.ScaleChallenge(c_speed);
                            if (c_timer <= 0f) {
                                finish = true;

                                audio.PlayCue("complete_wave");
                                state_timer = 0f;

                                finished = true;
                                sub_state = (int)GameSubState.FINISHED;

                                ui_manager[1].CreateUIElement(SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.LEVEL_UP, "COMPLETE!");

                                spawn_manager.SetNextLevelSize();
                            }
                        }
                        else {
                            // Wave mode ends a wave on kills. In trial mode wave 4 is the last,
                            // and wave 8 ends the run. Any other wave is recorded as unlocked and
                            // wave_num advances before the transition; (3 % 8) + 1 gives 4.
                            if (enemies_killed >= d_kill_goal) {
                                finish = true;
                                state_timer = 0f;
                                enemies_killed = 0;

                                audio.PlayCue("complete_wave");

                                if (trial_mode && wave_num >= 4) {
                                    finished = true;
                                    sub_state = (int)GameSubState.FINISHED;

                                    ui_manager[1].CreateUIElement(SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.LEVEL_UP, "TRIAL OVER!");
                                }
                                else if (wave_num >= 8) {
                                    finished = true;
                                    sub_state = (int)GameSubState.FINISHED;

                                    ui_manager[1].CreateUIElement(SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.LEVEL_UP, "COMPELTE!");
                                }
                                else {
                                    stats.high_wave_unlocked = Math.Max(wave_num, stats.high_wave_unlocked);

                                    wave_num = (wave_num % 8) + 1;

                                    sub_state = (int)GameSubState.WAVE_DONE;

                                    ui_manager[1].CreateUIElement(SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.LEVEL_UP, "WAVE " + wave_num.ToString());
                                }
                                spawn_manager.SetNextLevelSize();
                            }
                        }

                        if (finish) {
                            particle_manager[(int)ParticleType.HOT_SPARK].CreateSimpleExplosionOffset(player_manager.player[0].position, 60, C_orange4, C_yellow5, 2.5f, 3.0f, 0.07f, 0.08f, -0.0012f, -0.0010f, 0.3f, 0.4f, 0.9f, 15f);
                            particle_manager[(int)ParticleType.HOT_SPARK].CreateSimpleExplosionOffset(player_manager.player[0].position, 100, C_orange5, C_yellow5, 4.0f, 6.5f, 0.05f, 0.06f, -0.0010f, -0.0008f, 0.3f, 0.4f, 0.9f, 25f);
                            player_manager.player[0].PlayShake(VibrationType.PLAYER_DAMAGE, 1.0f, false);
                        }

                        // Death is checked after the completion test, so if both happen in one
                        // update the death step replaces the transition.
                        if (player_manager.Killed()) {
                            AddToLifetimeScore();

                            state_timer = 0f;
                            sub_state = (int)GameSubState.PLAYER_DEAD;

                            bloom.brightness_overload = 0.1f;

                            death_filter = 0.1f;
                        }
                        break;

                    case (int)GameSubState.WAVE_DONE:
                    case (int)GameSubState.FINISHED:
                        // For two seconds the arena and camera blend from the prev_ to the next_
                        // values, and the camera scale also dips by sin(t * pi/2) * 0.08, deepest
                        // at one second and back to zero at two. The non-scoring explosion grows
                        // with time: at one second and camera scale 1 it destroys enemies within
                        // 512 world units and pushes those out to 614.4. The background turns half
                        // a turn per second, a full turn by the end.
                        float wave_width = WeightedAverage(prev_arena_width, next_arena_width, state_timer * 0.5f);
                        float wave_height = WeightedAverage(prev_arena_height, next_arena_height, state_timer * 0.5f);
                        float wave_corner = WeightedAverage(prev_arena_corner, next_arena_corner, state_timer * 0.5f);
                        float camera_scale = WeightedAverage(prev_camera_scale, next_camera_scale, state_timer * 0.5f);

                        camera_scale -= (float)Math.Sin(state_timer * BrivoLor.DEGREES_90) * 0.08f;

                        spawn_manager.SetLevelParameters(wave_width, wave_height, wave_corner, camera_scale);

                        temp_f = 1280.0f * state_timer * 0.4f / camera.scale;
                        CreateExplosion(player_manager.player[0].position, temp_f, temp_f * 1.2f, 0.2f, false);

                        if (frame_counter_2 == 0) {
                            particle_manager[(int)ParticleType.BG_CONE].CreateSimpleExplosion(player_manager.player[0].position, 1, C_red4, C_yellow5, 0.2f + state_timer * 1.0f, 0.01f, 0.02f, 1.0f, 1.1f, 0.4f);
                        }

                        player_manager.player[0].AddBoost(0.025f);

                        bg_rot = state_timer * BrivoLor.DEGREES_180;

                        // At two seconds the remaining enemies explode. A finished run then
                        // removes the player, moves to the pause prompt and records the score;
                        // otherwise the next wave spawns.
                        if (state_timer >= 2.0f) {
                            bg_rot = 0.0f;
                            state_timer = 0f;

                            enemies_killed = 0;

                            enemy_manager.DestroyAllExplode();

                            if (finished) {
                                pause_state = 0;

                                player_manager.player[0].Destroy();

                                sub_state = (int)GameSubState.RESPAWN_WAIT;
                                state_timer = 0f;

                                AddToLifetimeScore();
                            }
                            else {
                                sub_state = (int)GameSubState.SPAWN_WAVE;
                            }
                        }

                        break;

                    // Two-second death sequence. A clearing explosion grows as in the completion
                    // transition, the camera shake weakens as (2 - t) * 0.2, the spark count grows
                    // as 2 + 15t and bloom overload rises as 0.1 + 0.5t. The score was already
                    // recorded when the death was detected.
                    case (int)GameSubState.PLAYER_DEAD:
                        temp_f = 1280.0f * state_timer * 0.4f / camera.scale;
                        CreateExplosion(player_manager.player[0].position, temp_f, temp_f * 1.2f, 0.1f, false);

                        camera.PlayShake(CameraShakeType.ENEMY_DIE, (2.0f - state_timer) * 0.2f, true);

                        particle_manager[(int)ParticleType.HOT_SPARK].CreateSimpleExplosionOffset(player_manager.player[0].position, 2 + (int)(15.0f * state_timer), C_orange5, C_yellow5, 0.0f, 2.0f, 0.06f, 0.07f, -0.0018f, -0.0015f, -2.0f, -1.5f, 0f, temp_f + 10f);

                        bloom.brightness_overload = 0.1f + state_timer * (0.5f);

                        death_filter = Math.Min(1f, death_filter + 0.03f);

                        if (state_timer >= 2.0f) {
                            enemy_manager.DestroyAllExplode();

                            // Pause
                            temp_pos = SCREEN_CENTER;

                            // Resetting pause_state makes PauseMenu build its menu on the first
                            // RESPAWN_WAIT call.
                            pause_state = 0;

                            sub_state = (int)GameSubState.RESPAWN_WAIT;
                        }

                        break;

                    case (int)GameSubState.RESPAWN_WAIT:
                        pause_menu = false;

                        // PauseMenu returns true only when the first option is taken. A finished
                        // run in trial mode resets and goes to challenge select. In wave mode, a
                        // finished run with wave_num 4 (where the trial cutoff leaves it)
                        // continues at wave 5 once the game is no longer in trial mode. Any other
                        // finished run goes to the ending and saves. An unfinished run replays,
                        // using whichever wave RB and LB selected in the menu.
                        if (PauseMenu()) {
                            if (finished) {
                                if (trial_mode) {
                                    ResetGameplay(true);

                                    bg_flash = 1.0f;

                                    next_game_state = GameState.GS_CHALLENGE_SELECT;
                                    sub_state = 0;
                                }
                                else {
                                    if (wave_num == 4 && challenge < 0) {
                                        wave_num = 5;
                                        stats.high_wave_unlocked = 4;

                                        bg_flash = 1.0f;
                                        paused = false;

                                        // Proceed!
                                        sub_state = (int)GameSubState.RESPAWN;
                                    }
                                    else {
                                        bg_flash = 1.0f;

                                        next_game_state = GameState.GS_ENDING;
                                        sub_state = 0;

                                        SaveToDevice();
                                    }
                                }
                            }
                            else {
                                bg_flash = 1.0f;
                                paused = false;

                                // Repeat the wave!
                                sub_state = (int)GameSubState.RESPAWN;
                            }
                        }

                        break;
                }

                // The sound counters are cleared before the managers run, so each frame counts
                // only its own sounds.
                ResetSoundCounts();
                input.Update();

                if (sub_state != (int)GameSubState.HOW_TO_PLAY) {
                    player_manager.Update();
                    enemy_manager.Update();
                    spawn_manager.Update();
                    item_manager.Update();


                    for (int i = 0; i < (int)ParticleType.NUM_PARTICLE_TYPES; i++) {
                        particle_manager[i].Update();
                    }
                }

                ui_manager[0].Update(true);
                ui_manager[1].Update(true);
                ui_manager[2].Update(true);

                camera.Update();

                BackgroundUpdate();
            } else {
                player_manager.PauseVibrationOnly();

                // This is a manual pause, so Back resumes and quitting asks for confirmation.
                pause_menu = true;

                PauseMenu();
            }

            // DrawEnemies and the explosion helpers walk the enemies through enemy_manager.sorter,
            // which this refreshes on every call.
            enemy_manager.SortEnemies();
        }

        /// <summary>
        /// The same offset picks different tracks depending on the mode. In wave mode 0, 1 and 2
        /// give the waves, challenge and alternate tracks; in challenge mode they give challenge,
        /// alternate and waves. Any other offset leaves the current request as it is.
        /// </summary>
        public void PlayGameplayMusicTrack() {
            if (challenge < 0) {
                switch (music_gameplay_offset) {
                    case 0: PlayMusicTrack((int)MusicType.WAVES); break;
                    case 1: PlayMusicTrack((int)MusicType.CHALLENGE); break;
                    case 2: PlayMusicTrack((int)MusicType.ALTERNATE); break;
                }
            }

            else {
                switch (music_gameplay_offset) {
                    case 0: PlayMusicTrack((int)MusicType.CHALLENGE); break;
                    case 1: PlayMusicTrack((int)MusicType.ALTERNATE); break;
                    case 2: PlayMusicTrack((int)MusicType.WAVES); break;
                }
            }
        }

        public void ResetCameraData() {
            camera.focus = player_manager.GetCenter();
        }

        /// <summary>
        /// Step 0 builds the menu unless pause_hide is set, and selects the first option. Step 1
        /// ignores input for 0.1 seconds while discarding presses, and step 2 is the main choice.
        /// Step 3 confirms quitting after a manual pause, and step 4 records, saves and leaves. It
        /// returns true only when the first option is chosen in step 2, which also clears paused.
        /// </summary>
        public bool PauseMenu() {
            Vector2 temp_pos = SCREEN_CENTER;

            pause_timer += FRAMETIME;

            switch (pause_state) {
                case 0:
                    if (!pause_hide) {
                        pause_ui = ui_manager[2].CreateUIElement(temp_pos + Vector2.UnitY * 160f, UIManager.SORT_HIGH2, UIElementType.PAUSE_MENU);
                    }
                    else {
                        pause_ui = -1;
                    }

                    pause_state = 1;
                    pause_timer = 0.0f;

                    menu_selection = 0;

                    temp_wave = wave_num;

                    break;

                case 1:
                    input.AnyPlayerPushedUp(player_manager.num_players);
                    input.AnyPlayerPushedDown(player_manager.num_players);
                    input.AnyPlayerPushedStart(player_manager.num_players);

                    if (pause_timer > 0.1f) {
                        pause_state = 2;
                    }

                    break;

                case 2:
                    if (input.Controllers[0].ButtonRB == 1) {
                        if (!pause_menu && challenge < 0) {
                            // RB and LB cycle wave_num through waves 1 to high_wave_unlocked + 1,
                            // but only at the post-run prompt in wave mode. With
                            // high_wave_unlocked 2, RB goes 1, 2, 3, 1 and LB goes 1, 3, 2, 1; for
                            // LB from 1, (1 + 1) % 3 + 1 gives 3.
                            wave_num = (wave_num % (stats.high_wave_unlocked + 1)) + 1;

                            audio.PlayCue("ui_move_minor");
                        }
                    }
                    else if (input.Controllers[0].ButtonLB == 1) {
                        if (!pause_menu && challenge < 0) {
                            wave_num = ((wave_num + (stats.high_wave_unlocked - 1)) % (stats.high_wave_unlocked + 1) + 1);

                            audio.PlayCue("ui_move_minor");
                        }
                    }
                    else if (input.AnyPlayerPushedUp(player_manager.num_players)) {
                        // Both directions simply toggle between the two options.
                        menu_selection = (menu_selection + 1) % 2;

                        audio.PlayCue("ui_move");
                    }
                    else if (input.AnyPlayerPushedDown(player_manager.num_players)) {
                        menu_selection = (menu_selection + 1) % 2;

                        audio.PlayCue("ui_move");
                    }
                    else if (input.AnyPlayerPushedStart(player_manager.num_players)) {
                        if (menu_selection == 0) {
                            pause_state = 0;
                            paused = false;

                            ui_manager[2].DestroyAll();

                            audio.PlayCue("ui_select");
                            if (pause_ui > -1) {
                                ui_manager[2].ui_element[pause_ui].anim_state3 = 1f;
                            }

                            input.Update();
                            return true;
                        }

                        // After a manual pause, the confirm step opens with selection 1, which
                        // leads back to step 2, so the non-destructive choice is the default. At
                        // the post-run prompt, quitting skips confirmation.
                        if (pause_menu) {
                            pause_state = 3;
                            menu_selection = 1;
                        }
                        else {
                            pause_state = 4;
                        }

                        audio.PlayCue("ui_select");
                        if (pause_ui > -1) {
                            ui_manager[2].ui_element[pause_ui].anim_state3 = 1f;
                        }
                    }
                    else if (input.AnyPlayerPushedBack(player_manager.num_players)) {
                        // Back resumes only a manual pause; at the post-run prompt it does
                        // nothing.
                        if (pause_menu) {
                            pause_state = 0;
                            paused = false;

                            ui_manager[2].DestroyAll();

                            audio.PlayCue("ui_back");
                            if (pause_ui > -1) {
                                ui_manager[2].ui_element[pause_ui].anim_state3 = 1f;
                            }
                        }
                    }
                    else if (input.AnyPlayerPushedX(1) && trial_mode) {
                        MaybeBuyGame(input.Controllers[0].ControllerIndex);
                    }

                    break;

                case 3:
                    if (input.AnyPlayerPushedUp(player_manager.num_players)) {
                        menu_selection = (menu_selection + 1) % 2;

                        audio.PlayCue("ui_move");
                    }
                    else if (input.AnyPlayerPushedDown(player_manager.num_players)) {
                        menu_selection = (menu_selection + 1) % 2;

                        audio.PlayCue("ui_move");
                    }
                    else if (input.AnyPlayerPushedStart(player_manager.num_players)) {
                        if (menu_selection == 1) {
                            pause_state = 2;
                            menu_selection = 0;

                            audio.PlayCue("ui_select");
                            if (pause_ui > -1) {
                                ui_manager[2].ui_element[pause_ui].anim_state3 = 1f;
                            }
                        }
                        else {
                            pause_state = 4;

                            audio.PlayCue("ui_select");
                            if (pause_ui > -1) {
                                ui_manager[2].ui_element[pause_ui].anim_state3 = 1f;
                            }
                        }
                    }
                    else if (input.AnyPlayerPushedBack(player_manager.num_players)) {
                        pause_state = 2;
                        menu_selection = 0;

                        audio.PlayCue("ui_back");
                        if (pause_ui > -1) {
                            ui_manager[2].ui_element[pause_ui].anim_state3 = 1f;
                        }
                    }

                    break;

                case 4:

                    // Only a manual pause records the score here; after a death or a finished run
                    // it was already recorded.
                    if (pause_menu) {
                        AddToLifetimeScore();
                    }

                    SaveToDevice();

                    ReturnToMenu();

                    break;
            }

            // During a manual pause GameplayUpdate skips its own input.Update, so the pause menu
            // polls input itself. At the post-run prompt, the gameplay path polls it after the
            // switch.
            if (pause_menu) {
                input.Update();
            }

            ui_manager[2].Update(true);

            return false;
        }

        /// <summary>
        /// Leaves a run for the matching select screen. A finished trial run goes to wave select;
        /// otherwise wave mode goes to wave select and challenge mode to challenge select. It
        /// resets gameplay, flashes, and resets the step and selection so the target screen
        /// rebuilds itself.
        /// </summary>
        public void ReturnToMenu() {
            paused = false;

            if (trial_mode && finished) {
                next_game_state = GameState.GS_WAVES_SELECT;
            }
            else {
                if (challenge < 0) {
                    next_game_state = GameState.GS_WAVES_SELECT;
                }
                else {
                    next_game_state = GameState.GS_CHALLENGE_SELECT;
                }
            }
            sub_state = 0;
            menu_selection = 0;

            ResetGameplay(true);

            bg_flash = 1.0f;
        }

        /// <summary>
        /// Per-frame decay and cycling. Bloom overload falls by 0.01 and bg_flash by 2/60 per
        /// update, both clamped to 0 to 1, and death_filter falls by 0.005 and is sent to the audio
        /// filter. It also steps pulse, fades the recent score and advances the frame counters.
        /// </summary>
        public void BackgroundUpdate() {
            bloom.brightness_overload = Math.Max(0.0f, Math.Min(1.0f, bloom.brightness_overload - 0.01f));

            death_filter = Math.Max(0f, Math.Min(1f, death_filter - 0.005f));

            audio.SetFilter("BombFilter", death_filter * 100f);

            bg_flash = Math.Max(0.0f, Math.Min(1.0f, bg_flash - (2.0f / 60.0f)));

            pulse = (pulse + 0.05f) % BrivoLor.DEGREES_360;
            pulse_out = 0.5f + 0.5f * (float)Math.Sin(pulse);

            FadeScores();

            frame_counter_2 = 1 - frame_counter_2;
            frame_counter_3 = (frame_counter_3 + 1) % 3;
            frame_counter_4 = (frame_counter_4 + 1) % 4;
        }

        /// <summary>
        /// Adds strength to the bloom overload, capped at 1. BackgroundUpdate then removes 0.01 per
        /// update, so a full flash fades in 100 updates.
        /// </summary>
        public void ScreenFlash(float strength) {
            bloom.brightness_overload = Math.Min(1.0f, bloom.brightness_overload + strength);
        }

        /// <summary>
        /// CanBuyGame reports whether this profile may purchase, and if so the marketplace opens
        /// for that controller. Otherwise a notice replaces any text already on layer 2 for two and
        /// a half seconds, with the failure sound.
        /// </summary>
        public void MaybeBuyGame(int controller) {
            if (((PlayerIndex)controller).CanBuyGame()) {
                Guide.ShowMarketplace((PlayerIndex)controller);
            }
            else {
                ui_manager[2].DestroyType(UIElementType.JUST_TEXT);

                Vector2 temp_pos = SCREEN_CENTER - Vector2.UnitY * 270f;
                int ui = ui_manager[2].CreateUIElement(temp_pos, UIManager.SORT_HIGH3, UIElementType.JUST_TEXT, "PROFILE CANNOT BUY GAMES");
                if (ui > -1) {
                    ui_manager[2].ui_element[ui].death_timer = 2.5f;
                }

                audio.PlayCue("ui_fail");
            }
        }
        #endregion Update

        #region Draw

        /// <summary>
        /// Chooses the draw path from game_state as the last Update left it.
        /// </summary>
        protected override void Draw(GameTime gameTime) {
            if (game_state != GameState.GS_GAMEPLAY) {
                MenuDraw(gameTime);
            } else {
                GameplayDraw(gameTime);
            }
        }

        /// <summary>
        /// Works in three phases. The background and back UI go into refraction_target; unbinding
        /// it lets RenderNormalMap sample it while compositing into frame_target; the top UI and
        /// the flash are then drawn over that composite. After base.Draw runs the bloom component,
        /// ResolveFrame swaps the frame targets and binds the back buffer, and the finished frame
        /// is copied to the screen.
        /// </summary>
        public void MenuDraw(GameTime game_time) {
            // Draw to refraction target buffer
            graphics.GraphicsDevice.SetRenderTarget(refraction_target);
            sprite_batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            graphics.GraphicsDevice.Clear(C_blue0);
            DrawBG();
            DrawUIBack();

            sprite_batch.End();

            // Create normal map
            graphics.GraphicsDevice.SetRenderTarget(null);
            RenderNormalMap();

            // Draw everything else
            sprite_batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            DrawUITop();
            if (bg_flash > 0.0f) {
                DrawBGFlash();
            }

            sprite_batch.End();

            // On with medium settings
            bloom.Settings = BloomSettings.PresetSettings[1];
            base.Draw(game_time);

            ResolveFrame();

            // Save back buffer for other process
            sprite_batch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            // After the swap previous_frame holds the frame just finished, so this copies it to
            // the back buffer unchanged.
            sprite_batch.Draw(previous_frame, new Rectangle(0, 0, BrivoLor.VIEWPORT_WIDTH, BrivoLor.VIEWPORT_HEIGHT), Color.White);

            sprite_batch.End();

        }

        /// <summary>
        /// Same pipeline as MenuDraw, with the arena scene in the refraction pass. The call order
        /// sets the layering inside that pass, back to front: borders, back UI, background
        /// particles, items, rings, player, ice, hot sparks, then enemies. DrawPlayer3 and the top
        /// UI come after the composite, so the refraction effect does not distort them.
        /// </summary>
        public void GameplayDraw(GameTime game_time) {
            // Draw to refraction target buffer
            graphics.GraphicsDevice.SetRenderTarget(refraction_target);
            sprite_batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            graphics.GraphicsDevice.Clear(C_black);

            DrawBorders();
            DrawUIBack();
            DrawParticlesBG();
            DrawItems();
            DrawParticlesRings();
            DrawPlayer();
            DrawParticlesIce();
            DrawParticlesHot();
            DrawEnemies();

            sprite_batch.End();

            // Create normal map
            graphics.GraphicsDevice.SetRenderTarget(null);
            RenderNormalMap();

            // Draw everything else
            sprite_batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            DrawPlayer3();
            DrawUITop();

            if (bg_flash > 0.0f) {
                DrawBGFlash();
            }

            sprite_batch.End();

            // On with medium settings
            bloom.Settings = BloomSettings.PresetSettings[1];
            base.Draw(game_time);

            ResolveFrame();

            // Save back buffer for other process
            sprite_batch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            sprite_batch.Draw(previous_frame, new Rectangle(0, 0, BrivoLor.VIEWPORT_WIDTH, BrivoLor.VIEWPORT_HEIGHT), Color.White);

            sprite_batch.End();
        }

        /// <summary>
        /// Draws the normal-map sprites onto a transparent normal_target. It then binds
        /// frame_target and draws refraction_target across the full back buffer size, once per
        /// effect pass. SpriteBatch supplies refraction_target as texture 0, while slots 1 and 2
        /// are bound by hand; Immediate mode makes the pass applied before each Draw take effect
        /// for it. frame_target stays bound for the caller's next drawing.
        /// </summary>
        public void RenderNormalMap() {
            //---------------------------------
            //normal_target
            graphics.GraphicsDevice.SetRenderTarget(normal_target);
            graphics.GraphicsDevice.Clear(Color.Transparent);

            sprite_batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            DrawNormalMaps();

            sprite_batch.End();
            //---------------------------------
            //main_target

            graphics.GraphicsDevice.SetRenderTarget(frame_target);

            graphics.GraphicsDevice.Textures[1] = normal_target;
            graphics.GraphicsDevice.Textures[2] = previous_frame;

            sprite_batch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);


            foreach (EffectPass pass in refraction_effect.CurrentTechnique.Passes) {
                pass.Apply();

                sprite_batch.Draw(refraction_target,
                                new Rectangle(0, 0,
                                    graphics.GraphicsDevice.PresentationParameters.BackBufferWidth,
                                    graphics.GraphicsDevice.PresentationParameters.BackBufferHeight), Color.White);
            }

            sprite_batch.End();
        }

        // The finished frame becomes the previous frame, and the back buffer is bound to show it.
        private void ResolveFrame() {
            // Swapping references instead of copying means frame_target now holds the older
            // buffer, which the next frame overwrites. Unbinding resolves the new previous_frame
            // so it can be sampled and drawn.
            RenderTarget2D finished = frame_target;
            frame_target = previous_frame;
            previous_frame = finished;
            graphics.GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Order inside the normal map: ice shards first, then the black-hole item, then enemies on
        /// top.
        /// </summary>
        public void DrawNormalMaps() {
            DrawParticlesIce2();
            DrawItems2();
            DrawEnemies2();
        }

        /// <summary>
        /// Drawn in screen space at twice the texture size, without the camera transform, so it
        /// stays fixed while the camera moves.
        /// </summary>
        public void DrawBG() {
            Color color = C_blue2h;
            sprite_batch.Draw(textures[(int)TextureList.BG2], BrivoLor.SCREEN_CENTER, null, color, 0.0f, texture_centers[(int)TextureList.BG2], 2.0f, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// A yellow copy of the menu background at 2.5 times size whose alpha is bg_flash: 1.0
        /// gives 255 and 0.5 gives 127.
        /// </summary>
        public void DrawBGFlash() {
            Color color = C_yellow5;
            color.A = (byte)(bg_flash * 255f);
            sprite_batch.Draw(textures[(int)TextureList.BG2], BrivoLor.SCREEN_CENTER, null, color, 0.0f, texture_centers[(int)TextureList.BG2], 2.5f, SpriteEffects.None, 0.0f);
        }


        #region Draw gameplay

        /// <summary>
        /// Two sprites per living player. The outer one scales with scale2 times 0.25 to 0.30 as
        /// pulse_out rises, while the inner one shrinks from 1 to 0.85 times scale, so the two
        /// layers breathe in opposite directions. Both take the player's alpha.
        /// </summary>
        private void DrawPlayer() {
            Color c;
            for (int i = 0; i < player_manager.num_players; i++) {
                if (player_manager.player[i].alive) {
                    c = player_manager.player[i].color0;
                    c.A = (byte)(255f * player_manager.player[i].alpha);

                    sprite_batch.Draw(textures[(int)TextureList.PLAYER_FILL_H], PositionTransform(player_manager.player[i].position), null, c, player_manager.player[i].rotation, texture_centers[(int)TextureList.PLAYER_FILL_H], ScaleTransform(player_manager.player[i].scale2 * (0.25f + pulse_out * 0.05f)), SpriteEffects.None, 0);

                    c = player_manager.player[i].color;
                    c.A = (byte)(255f * player_manager.player[i].alpha);

                    sprite_batch.Draw(textures[(int)TextureList.PLAYER_FILL], PositionTransform(player_manager.player[i].position), null, c, player_manager.player[i].rotation, texture_centers[(int)TextureList.PLAYER_FILL], ScaleTransform(player_manager.player[i].scale * (1f - pulse_out * 0.15f)), SpriteEffects.None, 0);
                }
            }
        }

        /// <summary>
        /// Drawn after the refraction composite. Its colour follows the player's own pulse_out,
        /// while its size follows the game's.
        /// </summary>
        private void DrawPlayer3() {
            for (int i = 0; i < player_manager.num_players; i++) {
                if (player_manager.player[i].alive) {
                    Color c = Color.Lerp(player_manager.player[i].color3, player_manager.player[i].color2, player_manager.player[i].pulse_out);
                    c.A = (byte)(255f * player_manager.player[i].alpha);

                    sprite_batch.Draw(textures[(int)TextureList.GRADIENT_CIRCLE], PositionTransform(player_manager.player[i].position), null, c, player_manager.player[i].rotation, texture_centers[(int)TextureList.GRADIENT_CIRCLE], ScaleTransform(player_manager.player[i].scale2 * (0.25f + pulse_out * 0.05f)), SpriteEffects.None, 0);
                }
            }
        }

        /// <summary>
        /// Three passes in sorter order, so every first layer lies beneath every second layer. The
        /// first texture is drawn 0.05 larger than the second, leaving a rim. Alpha is capped with
        /// Math.Min before the byte cast, so values above 1 do not wrap. The third pass adds a
        /// faint ring around bombs, with alpha at most 48 and size 1.33 times detonate.
        /// </summary>
        private void DrawEnemies() {
            int index = 0;
            Color c;
            for (int i = 0; i < enemy_manager.num_enemies; i++) {
                index = enemy_manager.sorter[i];

                c = enemy_manager.enemy[index].color;
                c.A = (byte)(Math.Min(255, enemy_manager.enemy[index].alpha * 255));

                sprite_batch.Draw(textures[enemy_manager.enemy[index].texture_index], PositionTransform(enemy_manager.enemy[index].position), null, c, enemy_manager.enemy[index].rotation, texture_centers[enemy_manager.enemy[index].texture_index], ScaleTransform(enemy_manager.enemy[index].scale + 0.05f * Vector2.One), SpriteEffects.None, 0);

            }
            for (int i = 0; i < enemy_manager.num_enemies; i++) {
                index = enemy_manager.sorter[i];

                c = enemy_manager.enemy[index].color2;
                c.A = (byte)(Math.Min(255, enemy_manager.enemy[index].alpha * 255));

                sprite_batch.Draw(textures[enemy_manager.enemy[index].texture_index2], PositionTransform(enemy_manager.enemy[index].position), null, c, enemy_manager.enemy[index].rotation, texture_centers[enemy_manager.enemy[index].texture_index2], ScaleTransform(enemy_manager.enemy[index].scale), SpriteEffects.None, 0);

            }
            for (int i = 0; i < enemy_manager.num_enemies; i++) {
                index = enemy_manager.sorter[i];

                if (enemy_manager.enemy[index].type == EnemyType.BOMB) {
                    c = C_blue2h;
                    c.A = (byte)(enemy_manager.enemy[index].alpha * 48f);
                    sprite_batch.Draw(textures[(int)TextureList.ENEMY_BURST], PositionTransform(enemy_manager.enemy[index].position), null, c, 0.0f, texture_centers[(int)TextureList.ENEMY_BURST], ScaleTransform(1.33f * enemy_manager.enemy[index].detonate), SpriteEffects.None, 0f);
                }
            }
        }

        /// <summary>
        /// White, alpha-only copies of each enemy's third texture for the normal map, drawn in the
        /// same order and with the same transform as the colour pass.
        /// </summary>
        private void DrawEnemies2() {
            int index = 0;
            Color c = Color.White;
            for (int i = 0; i < enemy_manager.num_enemies; i++) {
                index = enemy_manager.sorter[i];

                c.A = (byte)(Math.Min(255, enemy_manager.enemy[index].alpha * 255));

                sprite_batch.Draw(textures[enemy_manager.enemy[index].texture_index3], PositionTransform(enemy_manager.enemy[index].position), null, c, enemy_manager.enemy[index].rotation, texture_centers[enemy_manager.enemy[index].texture_index3], ScaleTransform(enemy_manager.enemy[index].scale), SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Each particle manager is scanned over all MAX_PARTICLES slots, and only live particles
        /// are drawn; streak particles also carry their own flip effects.
        /// </summary>
        private void DrawParticlesBG() {
            for (int i = 0; i < particle_manager[(int)ParticleType.BG_CIRCLE].MAX_PARTICLES; i++) {
                if (particle_manager[(int)ParticleType.BG_CIRCLE].particle[i].alive) {
                    sprite_batch.Draw(textures[particle_manager[(int)ParticleType.BG_CIRCLE].texture_index], PositionTransform(particle_manager[(int)ParticleType.BG_CIRCLE].particle[i].position), null, particle_manager[(int)ParticleType.BG_CIRCLE].particle[i].color, particle_manager[(int)ParticleType.BG_CIRCLE].particle[i].rotation, texture_centers[particle_manager[(int)ParticleType.BG_CIRCLE].texture_index], ScaleTransform(particle_manager[(int)ParticleType.BG_CIRCLE].particle[i].scale), SpriteEffects.None, 0);
                }
            }

            for (int i = 0; i < particle_manager[(int)ParticleType.BG_CONE].MAX_PARTICLES; i++) {
                if (particle_manager[(int)ParticleType.BG_CONE].particle[i].alive) {
                    sprite_batch.Draw(textures[particle_manager[(int)ParticleType.BG_CONE].texture_index], PositionTransform(particle_manager[(int)ParticleType.BG_CONE].particle[i].position), null, particle_manager[(int)ParticleType.BG_CONE].particle[i].color, particle_manager[(int)ParticleType.BG_CONE].particle[i].rotation, texture_centers[particle_manager[(int)ParticleType.BG_CONE].texture_index], ScaleTransform(particle_manager[(int)ParticleType.BG_CONE].particle[i].scale), SpriteEffects.None, 0);
                }
            }

            for (int p = 0; p < particle_manager[(int)ParticleType.HOT_STREAK].MAX_PARTICLES; p++) {
                if (particle_manager[(int)ParticleType.HOT_STREAK].particle[p].alive) {
                    sprite_batch.Draw(textures[particle_manager[(int)ParticleType.HOT_STREAK].texture_index], PositionTransform(particle_manager[(int)ParticleType.HOT_STREAK].particle[p].position),
                                    null, particle_manager[(int)ParticleType.HOT_STREAK].particle[p].color, particle_manager[(int)ParticleType.HOT_STREAK].particle[p].rotation, texture_centers[particle_manager[(int)ParticleType.HOT_STREAK].texture_index], ScaleTransform(particle_manager[(int)ParticleType.HOT_STREAK].particle[p].scale), particle_manager[(int)ParticleType.HOT_STREAK].particle[p].sprite_fx, 0);
                }
            }
        }

        /// <summary>
        /// The ice-spark texture is a horizontal strip of 64 by 64 frames, so frame 3 reads x from
        /// 192 to 256. The origin's X is 32, the middle of one frame, while Y keeps half the full
        /// texture height, which is the frame's middle when the strip is one frame tall.
        /// </summary>
        private void DrawParticlesIce() {
            Rectangle frame = Rectangle.Empty;
            frame.Height = 64;
            frame.Width = 64;
            Vector2 center = texture_centers[particle_manager[(int)ParticleType.ICE_SPARK].texture_index];
            center.X = 32;

            for (int i = 0; i < particle_manager[(int)ParticleType.ICE_SPARK].MAX_PARTICLES; i++) {
                if (particle_manager[(int)ParticleType.ICE_SPARK].particle[i].alive) {
                    frame.X = 64 * particle_manager[(int)ParticleType.ICE_SPARK].particle[i].frame;

                    sprite_batch.Draw(textures[particle_manager[(int)ParticleType.ICE_SPARK].texture_index], PositionTransform(particle_manager[(int)ParticleType.ICE_SPARK].particle[i].position), frame, particle_manager[(int)ParticleType.ICE_SPARK].particle[i].color, particle_manager[(int)ParticleType.ICE_SPARK].particle[i].rotation, center, ScaleTransform(particle_manager[(int)ParticleType.ICE_SPARK].particle[i].scale), SpriteEffects.None, 0);
                }
            }
            for (int p = 0; p < particle_manager[(int)ParticleType.COLD_STREAK].MAX_PARTICLES; p++) {
                if (particle_manager[(int)ParticleType.COLD_STREAK].particle[p].alive) {
                    sprite_batch.Draw(textures[particle_manager[(int)ParticleType.COLD_STREAK].texture_index], PositionTransform(particle_manager[(int)ParticleType.COLD_STREAK].particle[p].position),
                                    null, particle_manager[(int)ParticleType.COLD_STREAK].particle[p].color, particle_manager[(int)ParticleType.COLD_STREAK].particle[p].rotation, texture_centers[particle_manager[(int)ParticleType.COLD_STREAK].texture_index], ScaleTransform(particle_manager[(int)ParticleType.COLD_STREAK].particle[p].scale), particle_manager[(int)ParticleType.COLD_STREAK].particle[p].sprite_fx, 0);
                }
            }
        }

        /// <summary>
        /// Same frames and transforms as the ice colour pass, but drawn from the texture one index
        /// further on, for the normal map.
        /// </summary>
        private void DrawParticlesIce2() {
            Rectangle frame = Rectangle.Empty;
            frame.Height = 64;
            frame.Width = 64;
            Vector2 center = texture_centers[particle_manager[(int)ParticleType.ICE_SPARK].texture_index];
            center.X = 32;

            for (int i = 0; i < particle_manager[(int)ParticleType.ICE_SPARK].MAX_PARTICLES; i++) {
                if (particle_manager[(int)ParticleType.ICE_SPARK].particle[i].alive) {
                    frame.X = 64 * particle_manager[(int)ParticleType.ICE_SPARK].particle[i].frame;

                    sprite_batch.Draw(textures[particle_manager[(int)ParticleType.ICE_SPARK].texture_index + 1], PositionTransform(particle_manager[(int)ParticleType.ICE_SPARK].particle[i].position), frame, particle_manager[(int)ParticleType.ICE_SPARK].particle[i].color, particle_manager[(int)ParticleType.ICE_SPARK].particle[i].rotation, center, ScaleTransform(particle_manager[(int)ParticleType.ICE_SPARK].particle[i].scale), SpriteEffects.None, 0);
                }
            }
        }

        private void DrawParticlesHot() {
            for (int p = 0; p < particle_manager[(int)ParticleType.HOT_SPARK].MAX_PARTICLES; p++) {
                if (particle_manager[(int)ParticleType.HOT_SPARK].particle[p].alive) {
                    sprite_batch.Draw(textures[particle_manager[(int)ParticleType.HOT_SPARK].texture_index], PositionTransform(particle_manager[(int)ParticleType.HOT_SPARK].particle[p].position),
                                    null, particle_manager[(int)ParticleType.HOT_SPARK].particle[p].color, particle_manager[(int)ParticleType.HOT_SPARK].particle[p].rotation, texture_centers[particle_manager[(int)ParticleType.HOT_SPARK].texture_index], ScaleTransform(particle_manager[(int)ParticleType.HOT_SPARK].particle[p].scale), particle_manager[(int)ParticleType.HOT_SPARK].particle[p].sprite_fx, 0);
                }
            }
        }

        /// <summary>
        /// Player-spark positions are offsets from player 0 and are added to its position before
        /// the camera transform.
        /// </summary>
        private void DrawParticlesPlayer() {
            Vector2 pos = player_manager.player[0].position;

            for (int p = 0; p < particle_manager[(int)ParticleType.PLAYER_SPARK].MAX_PARTICLES; p++) {
                if (particle_manager[(int)ParticleType.PLAYER_SPARK].particle[p].alive) {
                    sprite_batch.Draw(textures[particle_manager[(int)ParticleType.PLAYER_SPARK].texture_index], PositionTransform(pos + particle_manager[(int)ParticleType.PLAYER_SPARK].particle[p].position),
                                    null, particle_manager[(int)ParticleType.PLAYER_SPARK].particle[p].color, particle_manager[(int)ParticleType.PLAYER_SPARK].particle[p].rotation, texture_centers[particle_manager[(int)ParticleType.PLAYER_SPARK].texture_index], ScaleTransform(particle_manager[(int)ParticleType.PLAYER_SPARK].particle[p].scale), particle_manager[(int)ParticleType.PLAYER_SPARK].particle[p].sprite_fx, 0);
                }
            }
        }

        private void DrawParticlesRings() {
            for (int p = 0; p < particle_manager[(int)ParticleType.SLASH].MAX_PARTICLES; p++) {
                if (particle_manager[(int)ParticleType.SLASH].particle[p].alive) {
                    sprite_batch.Draw(textures[particle_manager[(int)ParticleType.SLASH].texture_index], PositionTransform(particle_manager[(int)ParticleType.SLASH].particle[p].position),
                                    null, particle_manager[(int)ParticleType.SLASH].particle[p].color, particle_manager[(int)ParticleType.SLASH].particle[p].rotation, texture_centers[particle_manager[(int)ParticleType.SLASH].texture_index], ScaleTransform(particle_manager[(int)ParticleType.SLASH].particle[p].scale), SpriteEffects.None, 0);
                }
            }
            for (int p = 0; p < particle_manager[(int)ParticleType.RING].MAX_PARTICLES; p++) {
                if (particle_manager[(int)ParticleType.RING].particle[p].alive) {
                    sprite_batch.Draw(textures[particle_manager[(int)ParticleType.RING].texture_index], PositionTransform(particle_manager[(int)ParticleType.RING].particle[p].position),
                                    null, particle_manager[(int)ParticleType.RING].particle[p].color, particle_manager[(int)ParticleType.RING].particle[p].rotation, texture_centers[particle_manager[(int)ParticleType.RING].texture_index], ScaleTransform(particle_manager[(int)ParticleType.RING].particle[p].scale), SpriteEffects.None, 0);
                }
            }
        }

        /// <summary>
        /// Items get two passes. The body blends between color4 and color3 by the item's pulse.
        /// Items with a second texture also get an overlay whose colour is picked at random between
        /// color2 and color on every draw, and whose alpha is 0 while flicker is set.
        /// </summary>
        private void DrawItems() {
            Color c;
            for (int i = 0; i < ItemManager.MAX_ITEMS; i++) {
                if (item_manager.item[i].alive) {
                    c = Color.Lerp(item_manager.item[i].color4, item_manager.item[i].color3, item_manager.item[i].pulse_out);
                    c.A = (byte)(255f * item_manager.item[i].alpha);

                    sprite_batch.Draw(textures[item_manager.item[i].texture_index], PositionTransform(item_manager.item[i].position), null, c, item_manager.item[i].rotation, texture_centers[item_manager.item[i].texture_index], ScaleTransform(item_manager.item[i].scale), SpriteEffects.None, 0);
                }
            }
            for (int i = 0; i < ItemManager.MAX_ITEMS; i++) {
                if (item_manager.item[i].alive && item_manager.item[i].texture_index2 > -1) {
                    c = Color.Lerp(item_manager.item[i].color2, item_manager.item[i].color, RandomRange(0f, 1f));
                    c.A = (item_manager.item[i].flicker) ? (byte)0 : (byte)(255f * item_manager.item[i].alpha);

                    sprite_batch.Draw(textures[item_manager.item[i].texture_index2], PositionTransform(item_manager.item[i].position), null, c, item_manager.item[i].rotation, texture_centers[item_manager.item[i].texture_index2], ScaleTransform(item_manager.item[i].scale2), SpriteEffects.None, 0);
                }
            }
        }

        /// <summary>
        /// Only the item at blackhole_num goes into the normal map, with alpha 0.7 * alpha + 0.3 *
        /// pulse_out; alpha 1 and pulse 0.5 give 0.85, a byte value of 216.
        /// </summary>
        private void DrawItems2() {
            Color c = Color.White;
            int index = blackhole_num;
            if ((index > -1) && (item_manager.item[index].alive)) {
                c.A = (byte)(255f * (item_manager.item[index].alpha * 0.7f + item_manager.item[index].pulse_out * 0.3f));

                sprite_batch.Draw(textures[item_manager.item[index].texture_index3], PositionTransform(item_manager.item[index].position), null, c, item_manager.item[index].rotation, texture_centers[item_manager.item[index].texture_index3], ScaleTransform(item_manager.item[index].scale2), SpriteEffects.None, 0);

            }
        }

        private void DrawUIBack() {
            ui_manager[0].Draw();
        }

        private void DrawUITop() {
            ui_manager[1].Draw();
            ui_manager[2].Draw();
        }

        #endregion Draw gameplay

        /// <summary>
        /// The background gradient turns with bg_rot. Four spokes run from each arena edge to 512
        /// units from the centre; with the default left edge at 1290, the left spoke covers 1290 to
        /// 1528. Then come the four rotated corner arcs and, outside each edge, two 9.5-unit lines
        /// at 4.5 and 23.5 units out, spanning the gap between the corners.
        /// </summary>
        private void DrawBorders() {
            Color l_color = C_blue3;

            DrawBGGradient(l_color);

            DrawLineLR(l_color, arena_left, ARENA_CENTER.X - 512.0f, ARENA_CENTER.Y, LINE_THICKNESS);
            DrawLineLR(l_color, arena_right, ARENA_CENTER.X + 512.0f, ARENA_CENTER.Y, LINE_THICKNESS);

            DrawLineUD(l_color, ARENA_CENTER.X, arena_top, ARENA_CENTER.Y - 512.0f, LINE_THICKNESS);
            DrawLineUD(l_color, ARENA_CENTER.X, arena_bottom, ARENA_CENTER.Y + 512.0f, LINE_THICKNESS);

            l_color = Color.Lerp(C_orange4, C_orange5, pulse_out);

            DrawCorner(l_color, arena_left + arena_corner * 1.0f, arena_top + arena_corner * 1.0f, arena_corner, BrivoLor.DEGREES_180);
            DrawCorner(l_color, arena_right - arena_corner * 1.0f, arena_top + arena_corner * 1.0f, arena_corner, BrivoLor.DEGREES_270);
            DrawCorner(l_color, arena_right - arena_corner * 1.0f, arena_bottom - arena_corner * 1.0f, arena_corner, 0.0f);
            DrawCorner(l_color, arena_left + arena_corner * 1.0f, arena_bottom - arena_corner * 1.0f, arena_corner, BrivoLor.DEGREES_90);

            DrawLineUD(l_color, arena_left - 4.5f, arena_bottom - arena_corner, arena_top + arena_corner, 9.5f);
            DrawLineUD(l_color, arena_left - 23.5f, arena_bottom - arena_corner, arena_top + arena_corner, 9.5f);
            DrawLineUD(l_color, arena_right + 4.5f, arena_bottom - arena_corner, arena_top + arena_corner, 9.5f);
            DrawLineUD(l_color, arena_right + 23.5f, arena_bottom - arena_corner, arena_top + arena_corner, 9.5f);
            DrawLineLR(l_color, arena_left + arena_corner, arena_right - arena_corner, arena_top - 4.5f, 9.5f);
            DrawLineLR(l_color, arena_left + arena_corner, arena_right - arena_corner, arena_top - 23.5f, 9.5f);
            DrawLineLR(l_color, arena_left + arena_corner, arena_right - arena_corner, arena_bottom + 4.5f, 9.5f);
            DrawLineLR(l_color, arena_left + arena_corner, arena_right - arena_corner, arena_bottom + 23.5f, 9.5f);
        }

        private void DrawRGLogo(Color c) {
            sprite_batch.Draw(textures[(int)TextureList.RADIAN_TITLE1], PositionTransform(ARENA_CENTER), null, c, 0f, texture_centers[(int)TextureList.RADIAN_TITLE1], ScaleTransform(1f), SpriteEffects.None, 0f);
        }

        private void DrawBGGradient(Color c) {
            sprite_batch.Draw(textures[(int)TextureList.BG1], PositionTransform(ARENA_CENTER), null, c, bg_rot, texture_centers[(int)TextureList.BG1], ScaleTransform(1.0f), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Scales the corner texture by s / 256 and places it with its zero origin at (x, y),
        /// rotated by rotation.
        /// </summary>
        private void DrawCorner(Color c, float x, float y, float s, float rotation) {
            sprite_batch.Draw(textures[(int)TextureList.CORNER_CURVE], PositionTransform((Vector2.UnitX * x) + (Vector2.UnitY * y)), null, c, rotation, texture_centers[(int)TextureList.CORNER_CURVE], ScaleTransform(s / 256.0f), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws only the top 512 by 1 pixel row of the corner texture, stretched to s / 256 across
        /// and h down.
        /// </summary>
        private void DrawEdge(Color c, float x, float y, float s, float h, float rotation) {
            Rectangle source_rect = Rectangle.Empty;
            source_rect.X = 0;
            source_rect.Y = 0;
            source_rect.Height = 1;
            source_rect.Width = 512;

            Vector2 scale_out = Vector2.Zero;
            scale_out.X = s / 256f;
            scale_out.Y = h;

            sprite_batch.Draw(textures[(int)TextureList.CORNER_CURVE], PositionTransform((Vector2.UnitX * x) + (Vector2.UnitY * y)), source_rect, c, rotation, texture_centers[(int)TextureList.CORNER_CURVE], ScaleTransform(scale_out), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Both length and width are divided by 128, so they come out in world units only if the
        /// BOX texture is 128 pixels across. From x 1290 to 1528 at width 8, the centre is 1409 and
        /// the scale is (1.859, 0.0625).
        /// </summary>
        private void DrawLineLR(Color c, float x1, float x2, float y, float w) {
            Vector2 l_center = Vector2.Zero;
            l_center.X = (x1 + x2) * 0.5f;
            l_center.Y = y;

            Vector2 l_scale = Vector2.Zero;
            l_scale.X = (Math.Abs(x1 - x2) / 128.0f);
            l_scale.Y = w / 128f;

            sprite_batch.Draw(textures[(int)TextureList.BOX], PositionTransform(l_center), null, c, 0.0f, texture_centers[(int)TextureList.BOX], ScaleTransform(l_scale), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Vertical counterpart of DrawLineLR, with the axes swapped.
        /// </summary>
        private void DrawLineUD(Color c, float x, float y1, float y2, float w) {
            Vector2 l_center = Vector2.Zero;
            l_center.Y = (y1 + y2) * 0.5f;
            l_center.X = x;

            Vector2 l_scale = Vector2.Zero;
            l_scale.Y = (Math.Abs(y1 - y2) / 128.0f);
            l_scale.X = w / 128f;

            sprite_batch.Draw(textures[(int)TextureList.BOX], PositionTransform(l_center), null, c, 0.0f, texture_centers[(int)TextureList.BOX], ScaleTransform(l_scale), SpriteEffects.None, 0);
        }

        /// <summary>
        /// w and h are full sizes, divided by 128 as in the line helpers.
        /// </summary>
        private void DrawBox(Color c, float x, float y, float w, float h) {
            sprite_batch.Draw(textures[(int)TextureList.BOX], PositionTransform((Vector2.UnitX * x) + (Vector2.UnitY * y)), null, c, 0.0f, texture_centers[(int)TextureList.BOX], ScaleTransform((Vector2.UnitX * (w / 128.0f)) + (Vector2.UnitY * (h / 128.0f))), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Divides by 64 where DrawBox divides by 128, so sx and sy act as half-sizes. The alpha is
        /// the product alpha * alpha_mod cast to a byte, so callers must pass values whose product
        /// stays within 0 to 255.
        /// </summary>
        public void DrawBoxSize(Color c, Vector2 v1, float sx, float sy, float alpha_mod, float alpha) {
            Vector2 size = (Vector2.UnitX * sx) + (Vector2.UnitY * sy);
            c.A = (byte)(alpha * alpha_mod);

            sprite_batch.Draw(textures[(int)TextureList.BOX], PositionTransform(v1), null, c, 0.0f, texture_centers[(int)TextureList.BOX], ScaleTransform(size / 64f), SpriteEffects.None, 0);
        }

        /// <summary>
        /// The four gradient helpers share GRADIENT_BOX3: up is unflipped and down is flipped
        /// vertically. Left and right are rotated 90 degrees, and right is also flipped.
        /// </summary>
        public void DrawBoxGradientUpSize(Color c, float x, float y, float sx, float sy) {
            Vector2 pos = (Vector2.UnitX * x) + (Vector2.UnitY * y);
            Vector2 size = (Vector2.UnitX * sx) + (Vector2.UnitY * sy);

            sprite_batch.Draw(textures[(int)TextureList.GRADIENT_BOX3], PositionTransform(pos), null, c, 0.0f, texture_centers[(int)TextureList.GRADIENT_BOX3], ScaleTransform(size / 128f), SpriteEffects.None, 0f);
        }

        public void DrawBoxGradientDownSize(Color c, float x, float y, float sx, float sy) {
            Vector2 pos = (Vector2.UnitX * x) + (Vector2.UnitY * y);
            Vector2 size = (Vector2.UnitX * sx) + (Vector2.UnitY * sy);

            sprite_batch.Draw(textures[(int)TextureList.GRADIENT_BOX3], PositionTransform(pos), null, c, 0.0f, texture_centers[(int)TextureList.GRADIENT_BOX3], ScaleTransform(size / 128f), SpriteEffects.FlipVertically, 0f);
        }

        /// <summary>
        /// sx and sy trade places before scaling because the 90-degree turn maps the texture's
        /// width onto screen height, so the result still covers sx by sy.
        /// </summary>
        public void DrawBoxGradientLeftSize(Color c, float x, float y, float sx, float sy) {
            Vector2 pos = (Vector2.UnitX * x) + (Vector2.UnitY * y);
            Vector2 size = (Vector2.UnitX * sy) + (Vector2.UnitY * sx);

            sprite_batch.Draw(textures[(int)TextureList.GRADIENT_BOX3], PositionTransform(pos), null, c, DEGREES_90, texture_centers[(int)TextureList.GRADIENT_BOX3], ScaleTransform(size / 128f), SpriteEffects.None, 0f);
        }

        public void DrawBoxGradientRightSize(Color c, float x, float y, float sx, float sy) {
            Vector2 pos = (Vector2.UnitX * x) + (Vector2.UnitY * y);
            Vector2 size = (Vector2.UnitX * sy) + (Vector2.UnitY * sx);

            sprite_batch.Draw(textures[(int)TextureList.GRADIENT_BOX3], PositionTransform(pos), null, c, DEGREES_90, texture_centers[(int)TextureList.GRADIENT_BOX3], ScaleTransform(size / 128f), SpriteEffects.FlipVertically, 0f);
        }

        /// <summary>
        /// The centre is the midpoint of v1 and v2, and the half-diagonal divided by 64 gives the
        /// scale. v1 (0, 0) and v2 (200, 100) give centre (100, 50) and scale (1.5625, 0.78125).
        /// </summary>
        public void DrawBoxGradientUpCorners(Color c, Vector2 v1, Vector2 v2, float alpha_mod, float alpha) {
            Vector2 size = (v2 - v1) / 2f;
            Vector2 center = v1 + size;
            c.A = (byte)(alpha * alpha_mod);

            sprite_batch.Draw(textures[(int)TextureList.GRADIENT_BOX3], PositionTransform(center), null, c, 0.0f, texture_centers[(int)TextureList.GRADIENT_BOX3], ScaleTransform(size / 64f), SpriteEffects.None, 0f);
        }

        public void DrawBoxGradientDownCorners(Color c, Vector2 v1, Vector2 v2, float alpha_mod, float alpha) {
            Vector2 size = (v2 - v1) / 2f;
            Vector2 center = v1 + size;
            c.A = (byte)(alpha * alpha_mod);

            sprite_batch.Draw(textures[(int)TextureList.GRADIENT_BOX3], PositionTransform(center), null, c, 0.0f, texture_centers[(int)TextureList.GRADIENT_BOX3], ScaleTransform(size / 64f), SpriteEffects.FlipVertically, 0f);
        }

        /// <summary>
        /// The origin depends on the offset. CENTER uses half the measured size; RIGHT uses the
        /// full width, so the text ends at pos; LEFT uses no width. RIGHT and LEFT both centre
        /// vertically, and an unlisted offset leaves the origin at zero. Every string helper draws
        /// at half the given scale.
        /// </summary>
        public void DrawStringLarge(string s, Vector2 pos, float scale, StringOffset so, Color c, float alpha) {
            Vector2 size = Vector2.Zero;

            switch (so) {
                case StringOffset.CENTER:
                    size = large_font.MeasureString(s);
                    size *= 0.5f;
                    break;
                case StringOffset.RIGHT:
                    size = large_font.MeasureString(s);
                    size.Y = size.Y * 0.5f;
                    break;
                case StringOffset.LEFT:
                    size = large_font.MeasureString(s);
                    size.X = 0f;
                    size.Y = size.Y * 0.5f;
                    break;
            }

            c.A = (byte)(alpha * 255f);

            sprite_batch.DrawString(large_font, s, pos + (Vector2.One * 1.5f), c, 0.0f, size, scale * 0.5f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Four copies in c2, each offset one pixel diagonally, form the outline, and the text is
        /// drawn over them in c1. The outline's alpha is alpha cubed, so it fades faster: alpha 0.5
        /// gives text 127 and outline 31.
        /// </summary>
        public void DrawStringSmallOutline(string s, Vector2 pos, float scale, StringOffset so, Color c1, Color c2, float alpha) {
            Vector2 size = Vector2.Zero;

            switch (so) {
                case StringOffset.CENTER:
                    size = small_font.MeasureString(s);
                    size *= 0.5f;
                    break;
                case StringOffset.RIGHT:
                    size = small_font.MeasureString(s);
                    size.Y = size.Y * 0.5f;
                    break;
                case StringOffset.LEFT:
                    size = small_font.MeasureString(s);
                    size.X = 0f;
                    size.Y = size.Y * 0.5f;
                    break;
            }

            c1.A = (byte)(alpha * 255f);
            c2.A = (byte)(alpha * alpha * alpha * 255f);

            sprite_batch.DrawString(small_font, s, pos + ((Vector2.UnitX * 1f) + (Vector2.UnitY * 1f)), c2, 0.0f, size, scale * 0.5f, SpriteEffects.None, 0f);

            sprite_batch.DrawString(small_font, s, pos + ((Vector2.UnitX * -1f) + (Vector2.UnitY * 1f)), c2, 0.0f, size, scale * 0.5f, SpriteEffects.None, 0f);

            sprite_batch.DrawString(small_font, s, pos + ((Vector2.UnitX * 1f) + (Vector2.UnitY * -1f)), c2, 0.0f, size, scale * 0.5f, SpriteEffects.None, 0f);

            sprite_batch.DrawString(small_font, s, pos + ((Vector2.UnitX * -1f) + (Vector2.UnitY * -1f)), c2, 0.0f, size, scale * 0.5f, SpriteEffects.None, 0f);

            sprite_batch.DrawString(small_font, s, pos, c1, 0.0f, size, scale * 0.5f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Same as the small outline version, using the large font.
        /// </summary>
        public void DrawStringLargeOutline(string s, Vector2 pos, float scale, StringOffset so, Color c1, Color c2, float alpha) {
            Vector2 size = Vector2.Zero;

            switch (so) {
                case StringOffset.CENTER:
                    size = large_font.MeasureString(s);
                    size *= 0.5f;
                    break;
                case StringOffset.RIGHT:
                    size = large_font.MeasureString(s);
                    size.Y = size.Y * 0.5f;
                    break;
                case StringOffset.LEFT:
                    size = large_font.MeasureString(s);
                    size.X = 0f;
                    size.Y = size.Y * 0.5f;
                    break;
            }

            c1.A = (byte)(alpha * 255f);
            c2.A = (byte)(alpha * alpha * alpha * 255f);

            sprite_batch.DrawString(large_font, s, pos + ((Vector2.UnitX * 1f) + (Vector2.UnitY * 1f)), c2, 0.0f, size, scale * 0.5f, SpriteEffects.None, 0f);

            sprite_batch.DrawString(large_font, s, pos + ((Vector2.UnitX * -1f) + (Vector2.UnitY * 1f)), c2, 0.0f, size, scale * 0.5f, SpriteEffects.None, 0f);

            sprite_batch.DrawString(large_font, s, pos + ((Vector2.UnitX * 1f) + (Vector2.UnitY * -1f)), c2, 0.0f, size, scale * 0.5f, SpriteEffects.None, 0f);

            sprite_batch.DrawString(large_font, s, pos + ((Vector2.UnitX * -1f) + (Vector2.UnitY * -1f)), c2, 0.0f, size, scale * 0.5f, SpriteEffects.None, 0f);

            sprite_batch.DrawString(large_font, s, pos, c1, 0.0f, size, scale * 0.5f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// One shadow copy offset by one pixel, with the same alpha as the text.
        /// </summary>
        public void DrawStringSmallShadow(string s, Vector2 pos, float scale, StringOffset so, Color c1, Color c2, float alpha) {
            Vector2 size = Vector2.Zero;

            switch (so) {
                case StringOffset.CENTER:
                    size = small_font.MeasureString(s);
                    size *= 0.5f;
                    break;
                case StringOffset.RIGHT:
                    size = small_font.MeasureString(s);
                    size.Y = size.Y * 0.5f;
                    break;
                case StringOffset.LEFT:
                    size = small_font.MeasureString(s);
                    size.X = 0f;
                    size.Y = size.Y * 0.5f;
                    break;
            }

            c1.A = (byte)(alpha * 255f);
            c2.A = (byte)(alpha * 255f);

            sprite_batch.DrawString(small_font, s, pos + (Vector2.One * 1f), c2, 0.0f, size, scale * 0.5f, SpriteEffects.None, 0f);

            sprite_batch.DrawString(small_font, s, pos, c1, 0.0f, size, scale * 0.5f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Large-font shadow, offset by two pixels.
        /// </summary>
        public void DrawStringLargeShadow(string s, Vector2 pos, float scale, StringOffset so, Color c1, Color c2, float alpha) {
            Vector2 size = Vector2.Zero;

            switch (so) {
                case StringOffset.CENTER:
                    size = large_font.MeasureString(s);
                    size *= 0.5f;
                    break;
                case StringOffset.RIGHT:
                    size = large_font.MeasureString(s);
                    size.Y = size.Y * 0.5f;
                    break;
                case StringOffset.LEFT:
                    size = large_font.MeasureString(s);
                    size.X = 0f;
                    size.Y = size.Y * 0.5f;
                    break;
            }

            c1.A = (byte)(alpha * 255f);
            c2.A = (byte)(alpha * 255f);

            sprite_batch.DrawString(large_font, s, pos + (Vector2.One * 2f), c2, 0.0f, size, scale * 0.5f, SpriteEffects.None, 0f);

            sprite_batch.DrawString(large_font, s, pos, c1, 0.0f, size, scale * 0.5f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Set by InitializeSaveLoad and used by both LoadFromDevice and SaveToDevice, so saving
        /// requires that method to have run outside trial mode.
        /// </summary>
        private EasyStorage.ISaveDevice saveDevice;
        /// <summary>
        /// Reused save buffer, filled by SaveGameData and written by SerializeSaveData;
        /// GameDataLoaded receives the deserialized file.
        /// </summary>
        private GameSaveData GameDataSaved = null;
        private GameSaveData GameDataLoaded = null;

        /// <summary>
        /// In trial mode only the online sync starts, and the method returns false. Otherwise a
        /// loading notice shows for one second, and a shared EasyStorage device is created and
        /// added as a component. Its events are wired so a chosen device triggers LoadFromDevice,
        /// while cancelling or disconnecting forces a new choice. The prompt is then requested,
        /// saveDevice points at the device and the method returns true. Each call creates and
        /// registers a new device.
        /// </summary>
        public bool InitializeSaveLoad() {
            if (Guide.IsTrialMode) {
                StartODS((PlayerIndex)input.Controllers[0].ControllerIndex);
                return false;
            }

            int l_ui = ui_manager[1].CreateUIElement(SCREEN_CENTER + Vector2.UnitY * 280f - Vector2.UnitX * 360f, UIManager.SORT_HIGH3, UIElementType.JUST_TEXT, "LOADING...");
            if (l_ui > -1) {
                ui_manager[1].ui_element[l_ui].alpha = 1f;
                ui_manager[1].ui_element[l_ui].death_timer = 1f;
            }

            // Create a new shared save device and ask it for the
            // game's device.
            var sharedDevice = new EasyStorage.SharedSaveDevice("Fireball");
            Components.Add(sharedDevice);

            // Register for the device selected event, load the save file
            // when we get it.
            sharedDevice.DeviceSelected += (s, e) => LoadFromDevice();

            // Force a new device choice if the selector is canceled.
            sharedDevice.DeviceSelectorCanceled += (s, e) => {
                e.Response = SaveDeviceEventResponse.Force;
            };

            // A second handler on the same event clears PlayerToPrompt through SetControllerIndex;
            // the disconnect event gets the same pair of handlers.
            sharedDevice.DeviceSelectorCanceled += (s, e) => SetControllerIndex(s, e);


            // Force a new device choice if the device is disconnected.
            sharedDevice.DeviceDisconnected += (s, e) => {
                e.Response = SaveDeviceEventResponse.Force;
            };

            sharedDevice.DeviceDisconnected += (s, e) => SetControllerIndex(s, e);

            // Prompt for a device on the first update.
            sharedDevice.PromptForDevice();

            saveDevice = sharedDevice;

            return true;
        }

        public void SetControllerIndex(object sender, EasyStorage.SaveDeviceEventArgs eventArgs)
        {
            eventArgs.PlayerToPrompt = null;
        }

        /// <summary>
        /// Every exit path calls StartODS, either directly or through LoadGlobalScores. If the file
        /// holds something other than GameSaveData, the as cast gives null, LoadGameData throws,
        /// and the catch still starts the sync.
        /// </summary>
        private void LoadFromDevice()
        {
            try
            {
                if (!saveDevice.FileExists(file_game))
                {
                    Trace.WriteLine("Failed to find file.");
                    StartODS((PlayerIndex)input.Controllers[0].ControllerIndex);
                    return;
                }

                if (!saveDevice.Load(file_game, DeserializeSaveData))
                {
                    Trace.WriteLine("Failed to load file.");
                    StartODS((PlayerIndex)input.Controllers[0].ControllerIndex);
                    return;
                }

                LoadGameData();

                LoadGlobalScores();
                Trace.WriteLine("Loaded save file.");
            }
            catch
            {
                StartODS((PlayerIndex)input.Controllers[0].ControllerIndex);
                Trace.WriteLine("Load failed horribly.");
            }
        }

        /// <summary>
        /// Skipped in trial mode. Otherwise it shows a saving notice, then copies state and writes
        /// the file on a new thread so the game keeps running. The old file is deleted before
        /// writing, and done_saving is set to true on success, failure and exception alike.
        /// </summary>
        private void SaveToDevice()
        {
            if (Guide.IsTrialMode)
            {
                return;
            }

            int l_ui = ui_manager[1].CreateUIElement(SCREEN_CENTER + Vector2.UnitY * 280f - Vector2.UnitX * 360f, UIManager.SORT_HIGH3, UIElementType.JUST_TEXT, "SAVING...");
            if (l_ui > -1)
            {
                ui_manager[1].ui_element[l_ui].alpha = 1f;
                ui_manager[1].ui_element[l_ui].death_timer = 1f;
            }

            Thread save_thread = new Thread(delegate ()
            {
                // Save local
                StoreGlobalScores();

                SaveGameData();

                try
                {
                    if (saveDevice.FileExists(file_game))
                    {
                        saveDevice.Delete(file_game);
                    }

                    // Save the file.
                    if (!saveDevice.Save(file_game, SerializeSaveData))
                    {
                        Trace.WriteLine("Failed to save file.");
                        done_saving = true;
                        return;
                    }
                    Trace.WriteLine("Saved game data.");

                    done_saving = true;
                }
                catch
                {
                    Trace.WriteLine("Save failed horribly.");
                    done_saving = true;
                }
            });

            save_thread.Priority = ThreadPriority.Normal;

            save_thread.Start();
        }

        /// <summary>
        /// Fills one reused GameSaveData with the unlock levels, the lifetime score and every local
        /// and global board entry. Its arrays must hold SCOREBOARDS * MAX_LOCALS and SCOREBOARDS *
        /// MAX_GLOBALS entries.
        /// </summary>
        private void SaveGameData()
        {
            if (GameDataSaved == null)
            {
                GameDataSaved = new GameSaveData();
            }

            GameDataSaved.high_challenge_unlocked = stats.high_challenge_unlocked;
            GameDataSaved.high_wave_unlocked = stats.high_wave_unlocked;
            GameDataSaved.lifetime_score = stats.lifetime_score;

            for (int i = 0; i < BrivoLor.SCOREBOARDS * GameSaveData.MAX_LOCALS; i++)
            {
                GameDataSaved.local_scores[i] = stats.local_scores[i];
                GameDataSaved.local_combos[i] = stats.local_combos[i];
                GameDataSaved.local_names[i] = stats.local_names[i];
            }

            for (int i = 0; i < BrivoLor.SCOREBOARDS * GameSaveData.MAX_GLOBALS; i++)
            {
                GameDataSaved.global_scores[i] = stats.global_scores[i];
                GameDataSaved.global_combos[i] = stats.global_combos[i];
                GameDataSaved.global_names[i] = stats.global_names[i];
            }
        }

        /// <summary>
        /// Mirror of SaveGameData, copying from GameDataLoaded into stats; GameDataLoaded must have
        /// been set by a successful load.
        /// </summary>
        private void LoadGameData()
        {
            stats.high_challenge_unlocked = GameDataLoaded.high_challenge_unlocked;
            stats.high_wave_unlocked = GameDataLoaded.high_wave_unlocked;
            stats.lifetime_score = GameDataLoaded.lifetime_score;

            for (int i = 0; i < BrivoLor.SCOREBOARDS * GameSaveData.MAX_LOCALS; i++)
            {
                stats.local_scores[i] = GameDataLoaded.local_scores[i];
                stats.local_combos[i] = GameDataLoaded.local_combos[i];
                stats.local_names[i] = GameDataLoaded.local_names[i];
            }

            for (int i = 0; i < BrivoLor.SCOREBOARDS * GameSaveData.MAX_GLOBALS; i++)
            {
                stats.global_scores[i] = GameDataLoaded.global_scores[i];
                stats.global_combos[i] = GameDataLoaded.global_combos[i];
                stats.global_names[i] = GameDataLoaded.global_names[i];
            }
        }

        /// <summary>
        /// Writes a filler entry at flat index i. Index 0 scores 50,000 and index 1 scores 49,900;
        /// the combo is 15 to 249, because Random.Next excludes its upper bound, and the name is
        /// built from i.
        /// </summary>
        public void AddFakeLocalScore(int i)
        {
            stats.local_scores[i] = 100 * (500 - i);
            stats.local_combos[i] = RandomByteRange(15, 250);
            stats.local_names[i] = "Dummy" + i.ToString();
        }

        /// <summary>
        /// Same filler for the global arrays, scoring 50,000 at index 0 and 49,990 at index 1.
        /// </summary>
        public void AddFakeGlobalScore(int i)
        {
            stats.global_scores[i] = 10 * (5000 - i);
            stats.global_combos[i] = RandomByteRange(15, 250);
            stats.global_names[i] = "Dummy" + i.ToString();
        }

        private void SerializeSaveData(Stream stream)
        {
            serializer.Serialize(stream, GameDataSaved);
        }

        private void DeserializeSaveData(Stream stream)
        {
            GameDataLoaded = serializer.Deserialize(stream) as GameSaveData;
        }

        #region Helper Functions

        /// <summary>
        /// World to screen: scales about the world origin, then offsets by camera.center. With
        /// scale 0.5 and centre (640, 360), world (100, 0) maps to (690, 360).
        /// </summary>
        public Vector2 PositionTransform(Vector2 pos) {
            return pos * camera.scale + camera.center;
        }

        public float ScaleTransform(float scl) {
            return scl * camera.scale;
        }

        public Vector2 ScaleTransform(Vector2 scl) {
            return scl * camera.scale;
        }

        /// <summary>
        /// Only darkens. Values below 1 scale red, green and blue, while 1 or more returns the
        /// colour unchanged, and alpha is always kept; red 200 at 0.5 becomes 100.
        /// </summary>
        public Color AdjustBrightness(Color color, float brightness) {
            Color l_color = color;
            if (brightness < 1) {
                l_color.R = (byte)(l_color.R * brightness);
                l_color.G = (byte)(l_color.G * brightness);
                l_color.B = (byte)(l_color.B * brightness);
            }
            return l_color;
        }

        /// <summary>
        /// Linear map from one range to another, with each maximum given before its minimum.
        /// MapRange(10, 0, 5, 100, 50) is halfway and gives 75. Values outside the first range
        /// extrapolate, and equal range_1 bounds divide by zero.
        /// </summary>
        public float MapRange(float range_1_max, float range_1_min, float value_1, float range_2_max, float range_2_min) {
            float l_range_1 = range_1_max - range_1_min;
            float l_percent = (value_1 - range_1_min) / l_range_1;
            float l_range_2 = range_2_max - range_2_min;
            float l_value_2 = (l_percent * l_range_2) + range_2_min;
            return l_value_2;
        }

        /// <summary>
        /// Linear blend: weight 0 returns a and weight 1 returns b; weights outside that range
        /// extrapolate.
        /// </summary>
        public float WeightedAverage(float a, float b, float b_weight) {
            return a * (1.0f - b_weight) + b * b_weight;
        }

        /// <summary>
        /// Random.Next excludes max, so RandomByteRange(0, 4) gives 0 to 3.
        /// </summary>
        public byte RandomByteRange(byte min, byte max) {
            return (byte)random.Next(min, max);
        }

        /// <summary>
        /// Uniform in [min, max), since NextDouble stays below 1.
        /// </summary>
        public float RandomRange(float min, float max) {
            double l_random = random.NextDouble();

            l_random = (l_random * (max - min)) + min;

            return (float)l_random;
        }

        public bool RandomBool() {
            double l_random = random.NextDouble();

            return l_random < 0.5;
        }

        /// <summary>
        /// Picks a point inside the arena shrunk by buffer. If the point lies within dist of player
        /// 0, it retries with dist reduced by 2%: 500, then 490, then 480.2. The longer the search
        /// runs, the closer the points it accepts; each retry is a recursive call.
        /// </summary>
        public Vector2 RandomArenaPosition(float buffer, float dist) {
            Vector2 l_pos = Vector2.Zero;

            l_pos.X = RandomRange(arena_left + buffer, arena_right - buffer);
            l_pos.Y = RandomRange(arena_top + buffer, arena_bottom - buffer);

            if (ClosestPlayerDistanceSq(l_pos) < dist * dist) {
                return RandomArenaPosition(buffer, dist * 0.98f);
            }

            return l_pos;
        }

        /// <summary>
        /// Each coordinate is pulled toward ARENA_CENTER by a random share below bias; a share of
        /// 0.25 moves the point a quarter of the way there. The same shrinking 2% retry applies.
        /// </summary>
        public Vector2 RandomArenaPositionCenterBiased(float buffer, float dist, float bias) {
            float l_bias = RandomRange(0f, bias);
            Vector2 l_pos = Vector2.Zero;

            l_pos.X = (RandomRange(arena_left + buffer, arena_right - buffer) * (1.0f - l_bias)) + (ARENA_CENTER.X * l_bias);
            l_pos.Y = (RandomRange(arena_top + buffer, arena_bottom - buffer) * (1.0f - l_bias)) + (ARENA_CENTER.Y * l_bias);

            if (ClosestPlayerDistanceSq(l_pos) < dist * dist) {
                return RandomArenaPositionCenterBiased(buffer, dist * 0.98f, bias);
            }

            return l_pos;
        }

        /// <summary>
        /// Picks one of the four points inset by arena_corner from the bounds: 0 top-left, 1
        /// bottom-right, 2 bottom-left, 3 top-right. It retries with a 2% smaller dist while player
        /// 0 is too close.
        /// </summary>
        public Vector2 RandomCorner(float dist) {
            byte l_random = RandomByteRange(0, 4);
            Vector2 l_pos = Vector2.Zero;
            switch (l_random) {
                case 1:
                    l_pos = (Vector2.UnitX * (arena_right - arena_corner)) + (Vector2.UnitY * (arena_bottom - arena_corner));
                    break;
                case 2:
                    l_pos = (Vector2.UnitX * (arena_left + arena_corner)) + (Vector2.UnitY * (arena_bottom - arena_corner));
                    break;
                case 3:
                    l_pos = (Vector2.UnitX * (arena_right - arena_corner)) + (Vector2.UnitY * (arena_top + arena_corner));
                    break;
                default:
                    l_pos = (Vector2.UnitX * (arena_left + arena_corner)) + (Vector2.UnitY * (arena_top + arena_corner));
                    break;
            }

            if (ClosestPlayerDistanceSq(l_pos) < dist * dist) {
                return RandomCorner(dist * 0.98f);
            }

            return l_pos;
        }

        /// <summary>
        /// Flips toggle n and returns the new value, so repeated calls with the same n alternate.
        /// </summary>
        public bool AlternatingBool(int n) {
            alternating[n] = !alternating[n];

            return alternating[n];
        }

        /// <summary>
        /// Uniform random direction using AngleToVector's convention.
        /// </summary>
        public Vector2 RandomUnitVector() {
            float l_direction = RandomRange(0, DEGREES_360);

            return AngleToVector(l_direction);
        }

        /// <summary>
        /// Same angle convention as AngleToVector, with a length drawn from [d1, d2).
        /// </summary>
        public Vector2 RandomVectorRange(float d1, float d2) {
            Vector2 l_vector = Vector2.Zero;
            float l_direction = RandomRange(0, DEGREES_360);
            float l_magnitude = RandomRange(d1, d2);

            l_vector.X = l_magnitude * (float)Math.Sin(l_direction);
            l_vector.Y = l_magnitude * -(float)Math.Cos(l_direction);

            return l_vector;
        }

        /// <summary>
        /// Angle 0 points up the screen, (0, -1), and angles increase clockwise: pi/2 gives (1, 0).
        /// </summary>
        public Vector2 AngleToVector(float angle) {
            Vector2 l_vector = Vector2.Zero;

            l_vector.X = (float)Math.Sin(angle);
            l_vector.Y = -(float)Math.Cos(angle);

            return l_vector;
        }

        /// <summary>
        /// Returns Atan2(-x, y): (0, 1) gives 0, (1, 0) gives -pi/2 and (0, -1) gives pi, so its
        /// zero direction is opposite AngleToVector's.
        /// </summary>
        public float VectorToAngle(Vector2 vec) {
            return (float)Math.Atan2(-vec.X, vec.Y);
        }

        public float PointDistance(Vector2 vec1, Vector2 vec2) {
            Vector2 l_diff = Vector2.Zero;

            l_diff.X = vec1.X - vec2.X;
            l_diff.Y = vec1.Y - vec2.Y;

            return l_diff.Length();
        }

        /// <summary>
        /// Angle of vec1 minus vec2 with the Y axis flipped, measured counter-clockwise from the
        /// positive X axis: a difference of (1, 0) gives 0 and (0, -1) gives pi/2. This convention
        /// differs from AngleToVector's.
        /// </summary>
        public float PointDirection(Vector2 vec1, Vector2 vec2) {
            Vector2 l_diff;

            l_diff.X = vec1.X - vec2.X;
            l_diff.Y = vec1.Y - vec2.Y;

            return (float)Math.Atan2(-l_diff.Y, l_diff.X);
        }

        /// <summary>
        /// The C# remainder keeps the dividend's sign, so one 2*pi wrap brings the result into -pi
        /// to pi: 4 becomes -2.283 and -4 becomes 2.283.
        /// </summary>
        public float ClampAngle(float a1) {
            float l_angle = a1 % DEGREES_360;

            if (l_angle > DEGREES_180) {
                l_angle -= DEGREES_360;
            }
            else if (l_angle < -DEGREES_180) {
                l_angle += DEGREES_360;
            }

            return l_angle;
        }

        /// <summary>
        /// Signed shortest turn from a1 to a2. For 3 and -3 the direct difference is -6, beyond pi,
        /// so a1 is moved down a full turn to -3.283 and the result is 0.283.
        /// </summary>
        public float AngleDiff(float a1, float a2) {

            float l_a1 = ClampAngle(a1);
            float l_a2 = ClampAngle(a2);

            float l_diff = l_a2 - l_a1;

            if (Math.Abs(l_diff) < DEGREES_180) {
                return (l_diff);
            }

            if (l_a1 > l_a2) {
                l_a1 -= DEGREES_360;
            }
            else {
                l_a1 += DEGREES_360;
            }

            l_diff = l_a2 - l_a1;

            return l_diff;
        }

        /// <summary>
        /// Mirrors the point across the horizontal line through ARENA_CENTER: y 1440 becomes 1640,
        /// and X is unchanged.
        /// </summary>
        public Vector2 FlipPosition(Vector2 pos) {
            Vector2 l_pos = pos;

            l_pos.Y = ARENA_CENTER.Y + (ARENA_CENTER.Y - l_pos.Y);

            return l_pos;
        }

        /// <summary>
        /// Pushes living players away from pos. Inside range1 the push is at full strength; it then
        /// falls linearly to zero at range2, so with 100 and 300 a player 200 away gets half.
        /// </summary>
        public void PushNearbyPlayers(Vector2 pos, float range1, float range2, float strength) {
            Vector2 l_dist;
            float l_length, l_scale;
            for (int i = 0; i < player_manager.num_players; i++) {
                if (player_manager.player[i].alive) {
                    l_dist = pos - player_manager.player[i].position;
                    l_length = l_dist.Length();

                    if (l_length < range2) {
                        l_scale = Math.Min(((range2 - l_length) / (range2 - range1)), 1f);

                        l_dist.Normalize();

                        player_manager.player[i].AddMotion(l_dist * -l_scale * strength);
                    }
                }
            }

        }

        /// <summary>
        /// Looks only at player 0, as does ClosestPlayerPosition, which ignores pos.
        /// </summary>
        public float ClosestPlayerDistanceSq(Vector2 pos) {
            return (player_manager.player[0].position - pos).LengthSquared();
        }

        public Vector2 ClosestPlayerPosition(Vector2 pos) {
            return player_manager.player[0].position;
        }

        /// <summary>
        /// Dead players get 9999 added to their distance, so any living one is preferred. With one
        /// player the result is simply player 0's distance, dead or alive.
        /// </summary>
        public float ClosestPlayerDistance(Vector2 pos) {
            int l_closest = 0;
            Vector2 l_dist = pos - player_manager.player[0].position;
            float l_length = l_dist.Length();

            Vector2 l_temp_dist;
            float l_temp_length;
            for (int i = 1; i < player_manager.num_players; i++) {
                l_temp_dist = pos - player_manager.player[i].position;
                l_temp_length = l_temp_dist.Length();

                if (l_length + (player_manager.player[l_closest].alive ? 0f : 9999f) > l_temp_length + (player_manager.player[i].alive ? 0f : 9999f)) {
                    l_closest = i;
                    l_length = l_temp_length;
                    l_dist = l_temp_dist;
                }
            }

            return l_length;
        }

        /// <summary>
        /// Same selection on squared distances, with a penalty of 100,000,000 for dead players.
        /// </summary>
        public Player ClosestPlayer(Vector2 pos) {
            int l_closest = 0;
            Vector2 l_dist = pos - player_manager.player[0].position;

            Vector2 l_temp_dist;
            for (int i = 1; i < player_manager.num_players; i++) {
                l_temp_dist = pos - player_manager.player[i].position;

                if (l_dist.LengthSquared() + (player_manager.player[l_closest].alive ? 0f : 100000000f) > l_temp_dist.LengthSquared() + (player_manager.player[i].alive ? 0f : 100000000f)) {
                    l_dist = l_temp_dist;
                    l_closest = i;
                }
            }

            return player_manager.player[l_closest];
        }

        /// <summary>
        /// Picks the largest squared distance, subtracting the penalty for dead players so that a
        /// living one wins whenever one exists.
        /// </summary>
        public Player FurthestPlayer(Vector2 pos) {
            int l_closest = 0;
            Vector2 l_dist = pos - player_manager.player[0].position;

            Vector2 l_temp_dist;
            for (int i = 1; i < player_manager.num_players; i++) {
                l_temp_dist = pos - player_manager.player[i].position;

                if (l_dist.LengthSquared() - (player_manager.player[l_closest].alive ? 0f : 100000000f) < l_temp_dist.LengthSquared() - (player_manager.player[i].alive ? 0f : 100000000f)) {
                    l_dist = l_temp_dist;
                    l_closest = i;
                }
            }

            return player_manager.player[l_closest];
        }

        /// <summary>
        /// Destroys every live non-boss enemy that is on screen within the SIDE_BORDER margin,
        /// scanning all enemy slots rather than the sorted list.
        /// </summary>
        public void CreateScreenExplosion() {
            for (int i = 0; i < EnemyManager.MAX_ENEMIES; i++) {

                if (enemy_manager.enemy[i].alive &&
                    OnScreen(enemy_manager.enemy[i].position, BrivoLor.SIDE_BORDER)) {
                    if (!enemy_manager.enemy[i].boss) {
                        enemy_manager.enemy[i].Destroy(false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Tests the point's screen position against the viewport, widened on every side by buffer
        /// scaled by camera.scale_out. A buffer of 100 at scale_out 0.5 allows 50 pixels beyond
        /// each edge.
        /// </summary>
        public bool OnScreen(Vector2 v, float buffer) {
            Vector2 l_v = PositionTransform(v);
            buffer *= camera.scale_out;

            if (l_v.X + buffer < 0.0f) {
                return false;
            }

            if (l_v.X - buffer > BrivoLor.VIEWPORT_WIDTH) {
                return false;
            }

            if (l_v.Y + buffer < 0.0f) {
                return false;
            }

            if (l_v.Y - buffer > BrivoLor.VIEWPORT_HEIGHT) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares squared distances to avoid square roots. When counts is set, enemies inside
        /// range are damaged and counted, bombs excepted; otherwise they are destroyed outright.
        /// Enemies between range and range2 are pushed outward along their unit direction by push
        /// times their own push factor. Dying enemies are skipped, and the return is the number of
        /// non-bomb enemies hit.
        /// </summary>
        public int CreateExplosion(Vector2 position, float range, float range2, float push, bool counts) {
            float l_sq_range = range * range;
            float l_sq_range2 = range2 * range2;
            float l_length;
            Vector2 l_dist = Vector2.Zero;
            int l_count = 0;
            int index = 0;

            for (int i = 0; i < enemy_manager.num_enemies; i++) {
                index = enemy_manager.sorter[i];
                if (!enemy_manager.enemy[index].dying) {
                    l_dist = enemy_manager.enemy[index].position - position;
                    l_length = l_dist.LengthSquared();

                    if (l_length < l_sq_range) {
                        if (counts) {
                            enemy_manager.enemy[index].ApplyDamage(1f, true);

                            if (enemy_manager.enemy[index].type != EnemyType.BOMB) {
                                l_count++;
                            }
                        }
                        else {
                            enemy_manager.enemy[index].Destroy(false, true);
                        }
                    }
                    else if (l_length < l_sq_range2) {
                        l_length = (float)Math.Sqrt(l_length);
                        l_dist /= l_length;

                        enemy_manager.enemy[index].movement += l_dist * (push * enemy_manager.enemy[index].push);
                    }

                }
            }
            return l_count;
        }

        /// <summary>
        /// Adds a chain multiplier and an edge flag. raw is true only beyond 0.65 of the squared
        /// radius, which is 80.6 units for a range of 100. Bombs inside have their bomb_multiplier
        /// raised to at least multiplier + 1; it is never lowered.
        /// </summary>
        public int CreateExplosion(Vector2 position, float range, float range2, float push, bool counts, int multiplier) {
            float l_sq_range = range * range;
            float l_sq_range2 = range2 * range2;
            float l_length;
            Vector2 l_dist = Vector2.Zero;
            int l_count = 0;
            int index = 0;

            for (int i = 0; i < enemy_manager.num_enemies; i++) {
                index = enemy_manager.sorter[i];
                if (!enemy_manager.enemy[index].dying) {
                    l_dist = enemy_manager.enemy[index].position - position;
                    l_length = l_dist.LengthSquared();

                    if (l_length < l_sq_range) {
                        bool raw = l_length > l_sq_range * 0.65f;
                        if (counts) {
                            enemy_manager.enemy[index].ApplyDamage(1f, raw);

                            if (enemy_manager.enemy[index].type != EnemyType.BOMB) {
                                l_count++;
                            }
                            else {
                                enemy_manager.enemy[index].bomb_multiplier = Math.Max(multiplier + 1, enemy_manager.enemy[index].bomb_multiplier);
                            }
                        }
                        else {
                            enemy_manager.enemy[index].Destroy(false, raw);
                        }
                    }
                    else if (l_length < l_sq_range2) {
                        l_length = (float)Math.Sqrt(l_length);
                        l_dist /= l_length;

                        enemy_manager.enemy[index].movement += l_dist * (push * enemy_manager.enemy[index].push);
                    }

                }
            }
            return l_count;
        }

        /// <summary>
        /// Same as the multiplier overload, except that raw is always false.
        /// </summary>
        public int CreateExplosionNoGradient(Vector2 position, float range, float range2, float push, bool counts, int multiplier) {
            float l_sq_range = range * range;
            float l_sq_range2 = range2 * range2;
            float l_length;
            Vector2 l_dist = Vector2.Zero;
            int l_count = 0;
            int index = 0;

            for (int i = 0; i < enemy_manager.num_enemies; i++) {
                index = enemy_manager.sorter[i];
                if (!enemy_manager.enemy[index].dying) {
                    l_dist = enemy_manager.enemy[index].position - position;
                    l_length = l_dist.LengthSquared();

                    if (l_length < l_sq_range) {
                        if (counts) {
                            enemy_manager.enemy[index].ApplyDamage(1f, false);

                            if (enemy_manager.enemy[index].type != EnemyType.BOMB) {
                                l_count++;
                            }
                            else {
                                enemy_manager.enemy[index].bomb_multiplier = Math.Max(multiplier + 1, enemy_manager.enemy[index].bomb_multiplier);
                            }
                        }
                        else {
                            enemy_manager.enemy[index].Destroy(false, false);
                        }
                    }
                    else if (l_length < l_sq_range2) {
                        l_length = (float)Math.Sqrt(l_length);
                        l_dist /= l_length;

                        enemy_manager.enemy[index].movement += l_dist * (push * enemy_manager.enemy[index].push);
                    }

                }
            }
            return l_count;
        }

        /// <summary>
        /// Pushes live, non-stationary enemies away from position, falling linearly from full
        /// strength at the centre to zero at range; range 200 at distance 50 gives 0.75. Large
        /// enemies get 30% of the strength.
        /// </summary>
        public void StunNearbyEnemies(Vector2 position, float range, float strength) {
            float l_sq_range = range * range;
            float l_length;
            Vector2 l_dist = Vector2.Zero;
            float l_scale;
            for (int i = 0; i < EnemyManager.MAX_ENEMIES; i++) {
                if (enemy_manager.enemy[i].alive && !enemy_manager.enemy[i].stationary) {
                    l_dist = enemy_manager.enemy[i].position - position;
                    l_length = l_dist.LengthSquared();

                    if (l_length < l_sq_range) {
                        l_length = (float)Math.Sqrt(l_length);
                        l_dist /= l_length;

                        l_scale = ((range - l_length) / range);

                        enemy_manager.enemy[i].AddMotion(l_dist * ((enemy_manager.enemy[i].large) ? strength * 0.3f : strength) * l_scale);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a random screen point inside the borders plus offset; offset 0 gives X in [100,
        /// 1180) and Y in [50, 670).
        /// </summary>
        public Vector2 RandomScreenOffset(float offset) {
            Vector2 l_pos = Vector2.Zero;

            l_pos.X = RandomRange(BrivoLor.SIDE_BORDER + offset, BrivoLor.VIEWPORT_WIDTH - (BrivoLor.SIDE_BORDER + offset));
            l_pos.Y = RandomRange(BrivoLor.TOP_BORDER + offset, BrivoLor.VIEWPORT_HEIGHT - (BrivoLor.TOP_BORDER + offset));

            return l_pos;
        }

        /// <summary>
        /// w is the horizontal margin and h the vertical one. Each retry shrinks range by 5% and,
        /// unlike RandomArenaPosition, measures against all players through ClosestPlayerDistance.
        /// </summary>
        public Vector2 GetGoodRandomPosition(float h, float w, float range) {
            Vector2 l_pos = Vector2.Zero;

            l_pos.X = RandomRange(arena_left + w, arena_right - w);
            l_pos.Y = RandomRange(arena_top + h, arena_bottom - h);

            if (ClosestPlayerDistance(l_pos) < range) {
                return GetGoodRandomPosition(h, w, range * 0.95f);
            }

            return l_pos;
        }

        /// <summary>
        /// Clamps each axis to the arena shrunk by buffer; a point already inside comes back
        /// unchanged.
        /// </summary>
        public Vector2 CapToArena(Vector2 pos, float buffer) {
            Vector2 l_pos = pos;

            if (l_pos.X < arena_left + buffer) {
                l_pos.X = arena_left + buffer;
            }
            else if (l_pos.X > arena_right - buffer) {
                l_pos.X = arena_right - buffer;
            }

            if (l_pos.Y < arena_top + buffer) {
                l_pos.Y = arena_top + buffer;
            }
            else if (l_pos.Y > arena_bottom - buffer) {
                l_pos.Y = arena_bottom - buffer;
            }

            return l_pos;
        }

        /// <summary>
        /// Whole minutes, a colon, then seconds padded to two digits, so 125.7 becomes 2:05.
        /// Fractions of a second are dropped.
        /// </summary>
        public string FloatToStringTime(float t) {
            int seconds = (int)(t / 60f);
            int frac = (int)(t - 60f * seconds);
            string l_str = seconds.ToString() + ":" + ((frac < 10) ? "0" : "") + frac.ToString();

            return l_str;
        }

        /// <summary>
        /// Inserts commas between thousands groups, padding each group after the first to three
        /// digits, as in 1,005 and 1,234,567. Values below 1000, negatives included, use plain
        /// ToString.
        /// </summary>
        public string ConvertToScore(long i) {
            string l_str = "";

            if (i >= 1000000000L) {
                l_str += ((i - (i % 1000000000L)) / 1000000000L).ToString();
                l_str += ",";
                l_str += PadThousandString((((i % 1000000000L) - (i % 1000000L)) / 1000000L));
                l_str += ",";
                l_str += PadThousandString((((i % 1000000L) - (i % 1000L)) / 1000L));
                l_str += ",";
                l_str += PadThousandString((i % 1000L));
            }
            else if (i >= 1000000L) {
                l_str += ((i - (i % 1000000L)) / 1000000L).ToString();
                l_str += ",";
                l_str += PadThousandString((((i % 1000000L) - (i % 1000L)) / 1000L));
                l_str += ",";
                l_str += PadThousandString((i % 1000L));
            }
            else if (i >= 1000L) {
                l_str += ((i - (i % 1000L)) / 1000L).ToString();
                l_str += ",";
                l_str += PadThousandString((i % 1000L));
            }
            else {
                l_str = i.ToString();
            }

            return l_str;
        }

        /// <summary>
        /// Pads values 0 to 999 to three digits: 7 becomes 007 and 42 becomes 042.
        /// </summary>
        public string PadThousandString(long i) {
            if (i >= 100L) {
                return i.ToString();
            }
            if (i >= 10L) {
                return "0" + i.ToString();
            }
            return "00" + i.ToString();
        }

        /// <summary>
        /// A single serializer for GameSaveData, shared by loading and by the save thread.
        /// </summary>
        private readonly XmlSerializer serializer = new XmlSerializer(typeof(GameSaveData));

        #endregion Helper Functions
        #endregion
    }
}
