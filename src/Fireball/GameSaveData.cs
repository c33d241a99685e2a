/*
 * Holds saved progress: the highest wave and challenge unlocked, the lifetime score, and local and
 * global leaderboards. Each leaderboard is kept as parallel flat arrays sized for every
 * scoreboard.
 */
using Microsoft.Xna.Framework;

namespace Fireball {
	public class GameSaveData{
		//save data
		public const int MAX_LOCALS = 100;
		public const int MAX_GLOBALS = 1000;
		public int high_wave_unlocked;
		public int high_challenge_unlocked;

		public long lifetime_score;

		//local leaderboards
		public long[] local_scores = new long[BrivoLor.SCOREBOARDS * MAX_LOCALS];
		public int[] local_combos = new int[BrivoLor.SCOREBOARDS * MAX_LOCALS];
		public string[] local_names = new string[BrivoLor.SCOREBOARDS * MAX_LOCALS];

		//global leaderboards
		public long[] global_scores = new long[BrivoLor.SCOREBOARDS * MAX_GLOBALS];
		public int[] global_combos = new int[BrivoLor.SCOREBOARDS * MAX_GLOBALS];
		public string[] global_names = new string[BrivoLor.SCOREBOARDS * MAX_GLOBALS];

		public GameSaveData() {
		}
	}
}
