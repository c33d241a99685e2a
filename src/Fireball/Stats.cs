/*
 * Holds saved progress and scoreboards as flat arrays. Scoreboard sb occupies a block starting at
 * sb*MAX_LOCALS in the local arrays and at sb*MAX_GLOBALS in the global ones. Score, combo and
 * name for one entry share the same index across the three arrays. AddLocalScore inserts into a
 * local block by score, and the lookups scan both the local and global blocks for a name.
 */
using System;

namespace Fireball {
	public class Stats {

		public int high_wave_unlocked;
		public int high_challenge_unlocked;
		public long lifetime_score;

		//local leaderboards, GameSaveData.MAX_LOCALS per scoreboard, best first
		public long[] local_scores = new long[BrivoLor.SCOREBOARDS * GameSaveData.MAX_LOCALS];
		public int[] local_combos = new int[BrivoLor.SCOREBOARDS * GameSaveData.MAX_LOCALS];
		public string[] local_names = new string[BrivoLor.SCOREBOARDS * GameSaveData.MAX_LOCALS];

		//global leaderboards, GameSaveData.MAX_GLOBALS per scoreboard
		public long[] global_scores = new long[BrivoLor.SCOREBOARDS * GameSaveData.MAX_GLOBALS];
		public int[] global_combos = new int[BrivoLor.SCOREBOARDS * GameSaveData.MAX_GLOBALS];
		public string[] global_names = new string[BrivoLor.SCOREBOARDS * GameSaveData.MAX_GLOBALS];

		public Stats() {
			// Every name slot starts as an empty string, so empty slots compare unequal to any
			// real name.
			for( int a = 0; a < local_names.Length; ++a ) {
				local_names[a] = "";
			}
			for( int a = 0; a < global_names.Length; ++a ) {
				global_names[a] = "";
			}
		}

		public void AddLocalScore( long score, int combo, string name, int sb ) {
			int b = sb * GameSaveData.MAX_LOCALS;
			for( int a = 0; a < GameSaveData.MAX_LOCALS; ++a ) {
				// Strict > keeps the older entry ahead on a tie, and a score of 0 or less never
				// enters, since empty slots hold 0. With MAX_LOCALS 3 and scores 500, 300, 100,
				// adding 400 stops at index 1, moves 300 to index 2 and drops 100.
				if( score > local_scores[b + a] ) {
					// Copying runs from the end downward, so every entry is moved before it is
					// overwritten; the last entry falls off.
					for( int c = GameSaveData.MAX_LOCALS - 1; c > a; --c ) {
						local_scores[b + c] = local_scores[b + c - 1];
						local_combos[b + c] = local_combos[b + c - 1];
						local_names[b + c] = local_names[b + c - 1];
					}
					local_scores[b + a] = score;
					local_combos[b + a] = combo;
					local_names[b + a] = name;
					return;
				}
			}
		}

		public void AddToLifetimeScore( long score ) {
			lifetime_score += score;
		}

		public long GetPlayerBestScore( string name, int sb ) {
			long best = 0L;
			for( int a = 0; a < GameSaveData.MAX_LOCALS; ++a ) {
				// The result is 0 when the name appears on neither board; if the name appears more
				// than once, the highest score wins.
				if( local_names[sb * GameSaveData.MAX_LOCALS + a] == name ) {
					best = Math.Max( best, local_scores[sb * GameSaveData.MAX_LOCALS + a] );
				}
			}
			for( int a = 0; a < GameSaveData.MAX_GLOBALS; ++a ) {
				if( global_names[sb * GameSaveData.MAX_GLOBALS + a] == name ) {
					best = Math.Max( best, global_scores[sb * GameSaveData.MAX_GLOBALS + a] );
				}
			}
			return best;
		}

		public int GetPlayerBestCombo( string name, int sb ) {
			int best = 0;
			for( int a = 0; a < GameSaveData.MAX_LOCALS; ++a ) {
				if( local_names[sb * GameSaveData.MAX_LOCALS + a] == name ) {
					best = Math.Max( best, local_combos[sb * GameSaveData.MAX_LOCALS + a] );
				}
			}
			for( int a = 0; a < GameSaveData.MAX_GLOBALS; ++a ) {
				if( global_names[sb * GameSaveData.MAX_GLOBALS + a] == name ) {
					best = Math.Max( best, global_combos[sb * GameSaveData.MAX_GLOBALS + a] );
				}
			}
			return best;
		}

		//the number of filled entries on local board sb
		public int GetWorstScoreRank( int sb ) {
			int a = 0;
			// Counting stops at the first slot holding 0: scores 500, 300, 0 give 2.
			while( a < GameSaveData.MAX_LOCALS && local_scores[sb * GameSaveData.MAX_LOCALS + a] > 0L ) {
				++a;
			}
			return a;
		}
	}
}
