/*
 * Keeps a fixed array of MAX_PLAYERS players, but most loops cover only the first num_players.
 * Update steps each living player and then sends every active player's vibration to its
 * controller. PauseVibrationOnly repeats just the vibration step, with UpdateShakes given true.
 * Killed and GetCenter summarise the living players.
 */
using Microsoft.Xna.Framework;

namespace Fireball {
	public class PlayerManager {

		public const int MAX_PLAYERS = 1;
		public int num_players = 1;
		public Player[] player;
		public BrivoLor game;

		public PlayerManager( BrivoLor g ) {
			game = g;
			player = new Player[MAX_PLAYERS];
			for( int a = 0; a < MAX_PLAYERS; ++a ) {
				player[a] = new Player( game );
			}
		}

		public void CreatePlayers( Vector2 pos, float rot ) {
			for( int a = 0; a < num_players; ++a ) {
				player[a].Create( pos, rot, a );
			}
		}

		public void Update() {
			for( int a = 0; a < num_players; ++a ) {
				if( player[a].alive ) {
					player[a].Update();
					player[a].AvoidPlayers();
				}
			}
			UpdateVibration();
		}

		public void DestroyAll() {
			for( int a = 0; a < MAX_PLAYERS; ++a ) {
				// Every slot up to MAX_PLAYERS is cleared, not only the active ones.
				player[a].alive = false;
			}
		}

		public bool Killed() {
			for( int a = 0; a < num_players; ++a ) {
				if( player[a].alive ) {
					return false;
				}
			}
			// Also true when num_players is 0.
			return true;
		}

		public Vector2 GetCenter() {
			Vector2 c = Vector2.Zero;
			int n = 0;
			for( int a = 0; a < num_players; ++a ) {
				if( player[a].alive ) {
					c += player[a].position;
					++n;
				}
			}
			// With nobody alive, this falls back to player 0's last position instead of dividing
			// by zero.
			return n > 0 ? c / n : player[0].position;
		}

		public void UpdateVibration() {
			for( int a = 0; a < num_players; ++a ) {
				player[a].UpdateShakes( false );
				game.input.SetControllerVibration( player[a].player_num, player[a].vibr_left, player[a].vibr_right );
			}
		}

		public void PauseVibrationOnly() {
			for( int a = 0; a < num_players; ++a ) {
				player[a].UpdateShakes( true );
				game.input.SetControllerVibration( player[a].player_num, player[a].vibr_left, player[a].vibr_right );
			}
		}
	}
}
