/*
 * Runs one controllable ship. Update is the per-frame entry point: while alpha is below 1 it only
 * fades in. Once fully visible it emits trail particles, counts down the shield, then calls
 * ProcessInput, UpdateMotionPlayer and CollideWithBorders. The area blast started by StartFire
 * advances in either phase. UpdateShakes, called separately, mixes a ring of active vibration
 * envelopes into vibr_left and vibr_right. Create or Respawn must reset state, and input must be
 * assigned, before Update runs.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Fireball {
	public class Player : EntityBase {

		/// <summary>
		/// Shakes live in a 20-slot ring buffer. next_shake wraps around, so the oldest slot is
		/// overwritten even if it is still active.
		/// </summary>
		public const int MAX_ACTIVE_SHAKES = 20;
		public int next_shake;
		public VibrationType[] shake_type;
		public float[] shake_strength;
		public float[] shake_time;
		public bool[] shake_active;
		/// <summary>
		/// Each row is the envelope for one VibrationType, indexed by its enum value. It stores up
		/// to four (time, left, right) keyframes, and a negative time ends the envelope. Row 0, for
		/// example, is (0, 0.2, 0.2), then (0.1, 0, 0), then the -1 terminator.
		/// </summary>
		public float[,] vibration = new float[,] {
			{ 0.000f,  0.20f,  0.20f,  0.100f,  0.000f, 0.0f, -1f,  0.000f, 0.0f, -1f,  0.000f, 0.0f, -1f },
			{ 0.000f,  0.45f,  0.30f,  0.100f,  0.250f, 0.1f,  0.4f,  0.000f, 0.0f, -1f,  0.000f, 0.0f, -1f },
			{ 0.000f,  0.00f,  0.70f,  0.050f,  0.000f, 0.3f,  0.3f,  0.000f, 0.0f, -1f,  0.000f, 0.0f, -1f },
			{ 0.000f,  0.50f,  1.00f,  0.150f,  0.300f, 0.5f,  0.5f,  0.200f, 0.2f,  1f,  0.000f, 0.0f, -1f },
			{ 0.000f,  1.00f,  0.50f,  0.300f,  0.200f, 0.0f,  0.6f,  0.000f, 0.0f, -1f,  0.000f, 0.0f, -1f },
			{ 0.000f,  0.70f,  0.70f,  0.400f,  0.000f, 0.0f, -1f,  0.000f, 0.0f, -1f,  0.000f, 0.0f, -1f },
			{ 0.000f,  1.00f,  1.00f,  0.400f,  0.700f, 0.3f,  1f,  0.000f, 0.0f, -1f,  0.000f, 0.0f, -1f },
			{ 0.000f,  0.00f,  0.45f,  0.300f,  0.000f, 0.0f, -1f,  0.000f, 0.0f, -1f,  0.000f, 0.0f, -1f },
			{ 0.000f,  0.00f,  0.60f,  0.200f,  0.000f, 0.3f,  0.4f,  0.000f, 0.0f, -1f,  0.000f, 0.0f, -1f },
			{ 0.000f,  0.70f,  0.25f,  0.250f,  0.200f, 0.0f,  0.7f,  0.000f, 0.0f, -1f,  0.000f, 0.0f, -1f }
		};
		//											  t0   l0   r0     t1   l1   r1     t2   l2   r2     t3   l3   r3

		//movement
		public const float PLAYER_RANGE_SQ = 1369; //37^2
		/// <summary>
		/// Both speeds are multiplied by game.d_player_move in SetMoveSpeed.
		/// </summary>
		public float max_normal_speed = 7f;
		public float max_boost_speed = 8f;

		//drawing and animation
		public int player_num;
		public int quad;
		public float alpha;
		public Color color0;
		public Color color;
		public Color color2;
		public Color color3;
		public Vector2 scale;
		public Vector2 scale2;
		public float pulse;
		public float pulse_out;
		/// <summary>
		/// Easing pairs that each sum to 1: a value keeps this share of itself and takes the rest
		/// from its target every frame.
		/// </summary>
		private const float quick_in = 0.15f;
		private const float quick_out = 0.85f;
		private const float boost_quick_in = 0.1f;
		private const float boost_quick_out = 0.9f;
		//game
		public const float DAMAGE_RECOVER = 2f;
		public int damage;
		public bool damage_flash;
		public float damage_timer;
		public float boost_meter;
		public bool boosting;
		/// <summary>
		/// fire_meter drops from 1 by 2*FRAMETIME per frame while firing. fire_kills accumulates
		/// kills over the whole blast.
		/// </summary>
		public float fire_meter;
		public bool firing;
		public Vector2 fire_pos;
		public int fire_kills;
		//inputs
		public InputHandler input;
		/// <summary>
		/// Mixed motor levels written by UpdateShakes; both are 0 when the vibration option is off.
		/// </summary>
		public float vibr_left;
		public float vibr_right;
		
		public Player( BrivoLor g ) {
			game = g;
			alive = false;

			shake_type = new VibrationType[MAX_ACTIVE_SHAKES];
			shake_strength = new float[MAX_ACTIVE_SHAKES];
			shake_time = new float[MAX_ACTIVE_SHAKES];
			shake_active = new bool[MAX_ACTIVE_SHAKES];
			next_shake = 0;
		}

		/// <summary>
		/// With replace true, an active shake of the same type restarts at strength s instead of
		/// taking a new slot. Otherwise the next ring slot is overwritten.
		/// </summary>
		public void PlayShake( VibrationType vt, float s, bool replace ) {
			if( replace ) {
				for( int a = 0; a < MAX_ACTIVE_SHAKES; ++a ) {
					if( vt == shake_type[a] && shake_active[a] ) {
						shake_time[a] = 0f;
						shake_strength[a] = s;
						return;
					}
				}
			}
			
			shake_type[next_shake] = vt;
			shake_time[next_shake] = 0f;
			shake_strength[next_shake] = s;
			shake_active[next_shake] = true;
			
			next_shake = (next_shake + 1) % MAX_ACTIVE_SHAKES;
		}

		public void UpdateShakes( bool pause_only ) {
			float r = 0;
			float l = 0;
			float x = 0;
			float y = 0;

			for( int a = 0; a < MAX_ACTIVE_SHAKES; ++a ) {
				if( shake_active[a] ) {
					// While paused, only the envelope types with enum values 0 and 1 keep playing
					// and advancing.
					if( pause_only && (int)shake_type[a] >= 2 ) {
						continue;
					}

					x = GetLeftVibration ( (int)shake_type[a], shake_time[a]) * shake_strength[a];
					y = GetRightVibration( (int)shake_type[a], shake_time[a]) * shake_strength[a];

					// A negative value is the end marker returned by GetLeftVibration, and it
					// frees the slot. Overlapping shakes combine by per-motor maximum, not by sum.
					if( x >= 0f ) {
						l = Math.Max( l, x );
						r = Math.Max( r, y );
						
						shake_time[a] = shake_time[a] + BrivoLor.FRAMETIME;
					}
					else {
						shake_active[a] = false;
					}
				}
			}
			
			if( game.option_vibration ) {
				vibr_left = l;
				vibr_right = r;
			}
			else {
				vibr_left = 0f;
				vibr_right = 0f;
			}
		}
		/// <summary>
		/// Walks row v three columns at a time. An exact time match returns that keyframe's left
		/// value. A time before the current keyframe interpolates from the previous one, for
		/// example MapRange(0, 0.1, 0.05, 0.2, 0) for row 0 at t 0.05. Reaching a negative time
		/// returns -1. t must be non-negative, since the first keyframe is at 0 and the
		/// interpolation reads three columns back.
		/// </summary>
		public float GetLeftVibration( int v, float t )
		{
			bool b = false;
			int time = 0;
			while( !b) {
				if( t == vibration[v,time + 0] ) {
					return vibration[v,time + 1];
				}
				else if( t < vibration[v,time + 0] ) {
					return game.MapRange( vibration[v,time - 3], vibration[v,time + 0], t, vibration[v,time - 2], vibration[v,time + 1] );
				}
				else if( vibration[v,time + 0] < 0 ) {
					return -1;
				}
				time += 3;
			}
			return 0f;
		}

		/// <summary>
		/// Same walk as GetLeftVibration, but it reads the right-motor column (offset 2).
		/// </summary>
		public float GetRightVibration( int v, float t ) {
			bool b = false;
			int time = 0;
			while( !b) {
				if( t == vibration[v,time + 0] ) {
					return vibration[v,time + 2];
				}
				else if( t < vibration[v,time + 0] ) {
					return game.MapRange( vibration[v,time - 3], vibration[v,time + 0], t, vibration[v,time - 1], vibration[v,time + 2] );
				}
				else if( vibration[v,time + 0] < 0 ) {
					return -1;
				}
				time += 3;
			}
			return 0f;
		}
		/// <summary>
		/// Respawn resets everything else; position and rotation are set here afterwards.
		/// </summary>
		public void Create( Vector2 p, float rot, int p_num ) {
			Respawn( p, p_num );
			position = p;
			rotation = rot;
		}

		public void Respawn( Vector2 p, int p_num ) {
			player_num = p_num;
			entity_num = player_num;
			entity_type = EntityType.PLAYER;

			// alpha 0 starts the fade-in driven by Update, and the shield is restarted when alpha
			// reaches 1.
			alpha = 0f;
			UpdateColor();
			
			size = 18f;
			scale.X = scale.Y = 0.4f;
			scale2.X = scale2.Y = 0.55f;

			direction = -Vector2.UnitY;
			movement = Vector2.Zero;
			speed = 0f;
			max_speed = max_normal_speed;

			vibr_left = vibr_right = 0f;

			pulse = 0f;
			pulse_out = 0.5f;
			alive = true;
			damage_timer = DAMAGE_RECOVER;
			damage_flash = false;
			damage = 0;
			boost_meter = 1f;
			boosting = false;
			fire_meter = 0f;
			firing = false;
		}

		/// <summary>
		/// Kills the player with a particle burst, controller and camera shake, and a sound.
		/// </summary>
		public void Destroy() {
			alive = false;
			game.particle_manager[(int)ParticleType.HOT_SPARK].CreateSimpleExplosionOffset( position, 60,
																					game.C_orange5, game.C_yellow5, 0f,   1.5f,	0.08f, 0.09f,	-0.001f, -0.0008f,	0.3f, 0.4f,	0.9f,	5f  );
			game.particle_manager[(int)ParticleType.HOT_SPARK].CreateSimpleExplosionOffset( position, 60,
																					game.C_orange4, game.C_yellow5, 2f,   3f,	0.08f, 0.09f,	-0.0012f, -0.001f,	0.3f, 0.4f,	0.9f,	15f  );
			game.particle_manager[(int)ParticleType.HOT_SPARK].CreateSimpleExplosionOffset( position, 60,
																					game.C_orange5, game.C_yellow5, 4f,   5.5f,	0.05f, 0.06f,	-0.001f, -0.0008f,	0.3f, 0.4f,	0.9f,	25f  );
			game.particle_manager[(int)ParticleType.HOT_STREAK].CreateSimpleExplosionOffset( position, 25,
																					game.C_red4, game.C_yellow5, 1.5f,  2f,	0.1f, 0.15f,	0.001f, 0.0012f,	0.3f, 0.4f,	0.45f,	15f  );

			game.particle_manager[(int)ParticleType.HOT_STREAK].CreateSimpleExplosion( position, 1,	game.C_red4, game.C_orange4,	0.2f, 0.02f, 0.025f,	0.8f, 0.9f, 1.1f );
			game.particle_manager[(int)ParticleType.SLASH].CreateSimpleExplosion( position, 1,	game.C_orange5, game.C_yellow5,	0.2f, 0.02f, 0.025f,	0.4f, 0.5f, 0.6f );

			PlayShake( VibrationType.PLAYER_DEATH, 1f, false );
			game.camera.PlayShake( CameraShakeType.BIG_EXPLOSION, 1f, true );
			game.audio.PlayCue( "player_death" );
			boosting = false;
			alpha = 0f;
		}
		public void Update() {
			// A disconnected controller pauses the game, but the rest of this frame still runs.
			if( !input.Controllers[player_num].Connected ) {
				game.paused = true;
			}
			if( alpha < 1f ) {
				// No shield runs during the fade-in, and particle size and spread grow with alpha.
				damage_timer = 0;
				if( alpha > 0 ) {
					float a = alpha * 2;
					game.particle_manager[(int)ParticleType.HOT_STREAK].CreateSimpleExplosionOffset( position, 2,
																							game.C_red3, game.C_red4, 1 + a,  1.5f + a,	0.1f, 0.15f,	0.001f, 0.0012f,	0.3f, 0.4f,	0.25f,	8f * a  );
					game.particle_manager[(int)ParticleType.HOT_SPARK].CreateSimpleExplosionOffset( position, 4,
																							game.C_orange5, game.C_yellow5, 0.5f + a,   1 + a * 2,	0.04f, 0.05f,	-0.001f, -0.0008f,	0.3f, 0.4f,	0.9f,	12f * a  );
				}
				// Math.Min lands exactly on 1, so the equality test below fires once, after
				// 1/(2*FRAMETIME) frames.
				alpha = Math.Min( 1f, alpha + BrivoLor.FRAMETIME * 2f );
				if( alpha == 1f ) {
					game.particle_manager[(int)ParticleType.HOT_STREAK].CreateSimpleExplosionOffset( position, 20,
																							game.C_orange4, game.C_yellow5, 0.5f,  1f,	0.1f, 0.15f,	0.001f, 0.0012f,	0.3f, 0.4f,	0.3f,	5f  );
					game.particle_manager[(int)ParticleType.HOT_STREAK].CreateSimpleExplosion( position, 1,	game.C_red4, game.C_orange4,	0.2f, 0.01f, 0.012f,	0.8f, 0.9f, 1f );
					game.particle_manager[(int)ParticleType.HOT_SPARK].CreateSimpleExplosionOffset( position, 50,
																							game.C_orange5, game.C_yellow5, 0f,   1f,	0.04f, 0.05f,	-0.001f, -0.0008f,	0.3f, 0.4f,	0.8f,	10f  );
					game.particle_manager[(int)ParticleType.HOT_SPARK].CreateSimpleExplosionOffset( position, 50,
																							game.C_orange4, game.C_yellow5, 1.5f,   2f,	0.06f, 0.07f,	-0.0012f, -0.001f,	0.3f, 0.4f,	0.8f,	15f  );
					damage_timer = DAMAGE_RECOVER;
					PlayShake( VibrationType.PLAYER_SHIELD_DOWN, 1f, false );
				}
			}
			else {
				float a;
				if( game.frame_counter_2 == 0 ) {
					a = boosting ? game.RandomRange( 0.21f, 0.23f ) : game.RandomRange( 0.16f, 0.18f );
					game.particle_manager[(int)ParticleType.HOT_STREAK].CreateSimpleExplosion( position, 1,
																							game.C_red3, game.C_red4, a, 0.001f, 0.0012f, 0.4f, 0.5f, 0.4f + speed * 0.007f );
				}
				else {
					game.particle_manager[(int)ParticleType.HOT_SPARK].CreateSimpleExplosion3( position, 1,
																							color2, color2, 0.1f, 0.2f, 0.1f, 0.11f,	-0.0018f, -0.0015f,	 0.4f, 0.5f,	0.7f  );
				}
				game.particle_manager[(int)ParticleType.HOT_SPARK].CreateSimpleExplosion3( position, 1,
																						color, color2, 0.3f + speed * 0.007f,   1.0f + speed * 0.007f, 0.08f, 0.09f,	-0.0018f, -0.0015f,	 0.5f, 0.6f,	0.8f  );
				if( boosting ) {
					float s = speed * 0.015f;
					// Eases scale.Y toward 0.4 + speed*0.015 at 10% per frame, stretching the
					// sprite with speed; speed 8 targets 0.52.
					scale.Y = scale.Y * boost_quick_out + ( 0.4f +s ) * boost_quick_in;
					scale2.Y = scale2.Y * boost_quick_out + ( 0.55f +s ) * boost_quick_in;
					game.particle_manager[(int)ParticleType.HOT_SPARK].CreateSimpleExplosionOffset( position, 1, color2, color2, 0.2f, 1f, 0.08f, 0.09f, -0.0018f, -0.0015f, 0.4f, 0.5f, 0.7f, 5f  );
					PlayShake( VibrationType.WEAPON_FIRE, 0.2f, false );
				}
				else {
					// Eases back toward the resting sizes: 0.04/0.1 = 0.4 and 0.055/0.1 = 0.55,
					// the values set in Respawn.
					scale.Y = scale.Y * boost_quick_out + 0.04f;
					scale2.Y = scale2.Y * boost_quick_out + 0.055f;
				}

				damage_timer = Math.Max( 0f, damage_timer - BrivoLor.FRAMETIME );
				if( damage_timer > 0f ) {
					damage_flash = true;
				}
				else {
					damage_flash = false;
				}
				// pulse wraps at 2π, so pulse_out oscillates between 0 and 1.
				pulse = ( pulse + 0.05f ) % MathHelper.TwoPi;
				pulse_out = 0.5f + (float)Math.Sin( pulse ) * 0.5f;

				ProcessInput();
				UpdateColor();
				if( alpha >= 1 ) {
					UpdateMotionPlayer();
				}
				CollideWithBorders();
			}
			// The blast advances regardless of the fade-in state.
			if( firing ) {
				fire_meter = fire_meter - BrivoLor.FRAMETIME * 2f;
				if( fire_meter <= 0f ) {
					firing = false;
					game.particle_manager[(int)ParticleType.BG_CONE].CreateSimpleExplosion( fire_pos, 1,
																							color0, color2,  3f, 0.01f, 0.02f, 1.4f, 1.6f, 0.6f );
					game.particle_manager[(int)ParticleType.RING].CreateBGExplosionRot( fire_pos, color, color2, game.RandomRange( 0, MathHelper.TwoPi ), 0f, 1.2f, 1.2f, 3.5f, 3.9f, 1.2f );
					PlayShake( VibrationType.BOSS_DIE, 1f, false );
					// Detonation: the final explosion's kills are added before the combo and score
					// are applied.
					fire_kills = fire_kills + game.CreateExplosion( fire_pos, 650f, 1400f, 2.5f, true, 1 );
					game.AddCombo( fire_kills );
					// The bonus grows roughly with the square of kills, using integer division.
					// For example, 10 kills give 1000 + 10*5*100 = 6000, and 11 kills give 1000 +
					// 11*6*100 = 7600.
					game.AddScore( 1000 + fire_kills * ( ( fire_kills + 1 ) / 2 ) * 100 );
					// The accelerator increase is capped at 0.5, reached at 50 kills.
					game.spawn_manager.IncreaseSpawnAccelerator( Math.Min( 0.5f, fire_kills * 0.01f ) );
					int i = game.ui_manager[0].CreateUIElement( fire_pos, UIManager.SORT_MEDIUM2, UIElementType.COMBO_METER2, fire_kills.ToString() );
					game.ui_manager[0].ui_element[i].total = fire_kills;
					game.ui_manager[0].ui_element[i].PostInitialize();
				}
				else {
					PlayShake( VibrationType.ENEMY_EXPLODE, 1f - fire_meter, false );
					// As fire_meter drops, the three numeric arguments grow linearly from 100, 300
					// and 0.25 toward 600, 1500 and 1. Each frame's kills add to fire_kills.
					fire_kills = fire_kills + game.CreateExplosionNoGradient( fire_pos, 100f + ( 1f - fire_meter ) * 500f, 300f + ( 1 - fire_meter ) * 1200f, 0.25f + (1f - fire_meter) * 0.75f, true, 1 );
					if( game.frame_counter_2 == 0 ) {
						game.particle_manager[(int)ParticleType.BG_CONE].CreateSimpleExplosion( fire_pos, 1,
																							color0, color2, 0.3f + ( 1f - fire_meter ) * 2.5f, 0.01f, 0.02f, 1.3f, 1.5f, 0.55f );
					}
					else {
						float s = 0.15f + ( 1f - fire_meter ) * 1f;
						game.particle_manager[(int)ParticleType.RING].CreateBGExplosionRot( fire_pos, color0, color2, game.RandomRange( 0, MathHelper.TwoPi ), 0f, s, s, 6f, 6.5f, 1.7f );
					}
				}
			}
		}

		/// <summary>
		/// Calling again while a blast is already firing moves and refills it but keeps the running
		/// kill count.
		/// </summary>
		public void StartFire( Vector2 pos ) {
			if( !firing ) {
				fire_kills = 0;
			}
			fire_pos = pos;
			fire_meter = 1f;
			firing = true;
		}

		public void AddBoost( float b ) {
			boost_meter = Math.Min( 1f, boost_meter + b );
			// game.boost_up rises by 0.2 per call, capped at 1.
			game.boost_up = game.boost_up + 0.2f < 1 ? game.boost_up + 0.2f : 1;
		}
		
		/// <summary>
		/// Only higher-numbered players are checked, so each pair is handled once. When their
		/// centres are closer than 37, both get equal and opposite 0.8 pushes.
		/// </summary>
		public void AvoidPlayers() {
			for( int a = player_num + 1; a < PlayerManager.MAX_PLAYERS; ++a ) {
				if( game.player_manager.player[a].alive ) {
					Vector2 d = game.player_manager.player[a].position - position;
					if( d.LengthSquared() < PLAYER_RANGE_SQ ) {
						d.Normalize();
						AddMotion( d * -0.8f );
						game.player_manager.player[a].AddMotion( d * 0.8f );
					}
				}
			}
		}

		public void UpdateColor() {
			color0 = game.C_red3;
			color = game.C_orange4;
			color2 = game.C_yellow5;
			color3 = game.C_yellow6;
		}

		/// <summary>
		/// Rebuilds speed and unit direction from movement, then moves position by movement once
		/// per frame. A NaN length zeroes movement so it does not reach position.
		/// </summary>
		public void UpdateMotionPlayer() {
			speed = movement.Length( );
			if( float.IsNaN( speed ) ) {
				movement = Vector2.Zero;
				speed = 0f;
			}
			direction = movement;
			if( speed > 0f ) {
				direction.X = movement.X / speed;
				direction.Y = movement.Y / speed;
			}
			else {
				direction.X = 0f;
				direction.Y = 0f;
			}
			movement.X = direction.X * speed;
			movement.Y = direction.Y * speed;
			position.X = position.X + (movement.X);
			position.Y = position.Y + (movement.Y);
		}
		public void ApplyDamage( Vector2 pos, Vector2 dir, bool proj ) {
			//see if the player is currently in the invincible state
			if( !alive || firing || damage_timer > 0f || alpha < 1f ) {
				return;
			}
			Destroy();
		}

		public void SetMoveSpeed( Vector2 move ) {
			// The target velocity is move * max_speed. movement eases toward it at 15% per frame,
			// or 10% while boosting.
			max_speed = ( boosting ? max_boost_speed : max_normal_speed ) * game.d_player_move;
			Vector2 t = move * max_speed;
			if( boosting ) {
				movement = movement * boost_quick_out + t * boost_quick_in;
			}
			else {
				movement = movement * quick_out + t * quick_in;
			}
		}
		public void ProcessInput() {
			Vector2 move = input.Controllers[player_num].LeftStick;
			Vector2 aim = input.Controllers[player_num].RightStick;
			move.Y = move.Y * (-1f);
			aim.X = aim.X * (-1f);
				// Caps stick magnitude at 1 so diagonals are not faster.
				if( move.LengthSquared() > 1f ) {
					move.Normalize();
				}
				if( move.LengthSquared() > 0f ) {
					// The turn eases toward the stick angle, and thrust is applied along rotation
					// + π, scaled by alpha so there is none while invisible.
					rotation = SmoothTurnTowardsRotation( 0.6f, 0.12f, game.VectorToAngle( move ), rotation );
					AddMotion( game.AngleToVector( rotation + MathHelper.Pi) * ( 0.2f * game.d_player_acc * alpha) );
				}

			// Holding LT, RT or A boosts while the meter is above 0. The burst and sound play only
			// on the frame boosting begins.
			if( input.Controllers[player_num].ButtonLT > 0 || input.Controllers[player_num].ButtonRT > 0 || input.Controllers[player_num].ButtonA > 0 ) {
				if( boost_meter > 0 ) {
					if( !boosting ) {
						game.particle_manager[(int)ParticleType.HOT_SPARK].CreateSimpleExplosionOffset( position, 20, 
																								color2, color, 2.5f, 3.5f, 0.08f, 0.09f,	-0.0018f, -0.0015f,	 0.4f, 0.5f,	0.9f,	15f  );

						game.particle_manager[(int)ParticleType.HOT_STREAK].CreateSimpleExplosion( position, 1,
																								game.C_red3, game.C_red4, 0.2f, 0.01f, 0.015f,	 0.8f, 0.9f,	 1.0f  );

						game.particle_manager[(int)ParticleType.SLASH].CreateSimpleExplosion( position, 1,
																								game.C_orange5, game.C_yellow5, 0.25f, 0.014f, 0.018f,	 2.0f, 2.5f,	 2f  );
						game.audio.PlayCue( "player_boost" );
					}

						// A full meter lasts 1/(0.2*FRAMETIME) frames, or 1/(0.15*FRAMETIME) in
						// practice mode.
						boost_meter = Math.Max( 0f, boost_meter - BrivoLor.FRAMETIME*(game.practice ? 0.15f : 0.2f ));
						boosting = true;
						AddMotion( game.AngleToVector( rotation + MathHelper.Pi) * ( 0.3f * game.d_player_acc * alpha) );
				}
				else {
					boosting = false;
				}
			}
			else {
				boosting = false;
			}
			// Dead zone: magnitudes up to 0.25 give 0, then the value rescales linearly to 1 at
			// full tilt. For example, 0.625 gives (0.625 - 0.25)/0.75 = 0.5.
			float si = Math.Max( 0, ( Math.Abs( move.Length() ) - 0.25f)/0.75f );
			SetMoveSpeed( move * si  );

			if( input.Controllers[player_num].ButtonLB == 1 ) {
				// Cycles through three music tracks: LB steps forward, and RB's +2 mod 3 steps
				// back one.
				game.music_gameplay_offset = ( game.music_gameplay_offset + 1 ) % 3;
				game.PlayGameplayMusicTrack();
			}
			if( input.Controllers[player_num].ButtonRB == 1 ) {
				game.music_gameplay_offset = ( game.music_gameplay_offset + 2 ) % 3;
				game.PlayGameplayMusicTrack();
			}
			// Start pauses only during the gameplay sub-state.
			if( input.Controllers[player_num].ButtonStart == 1 && game.sub_state == (int)GameSubState.GAMEPLAY ) {
				PlayShake( VibrationType.MENU_PRESS, 1f, false );
				game.audio.PlayCue( "ui_select" );
				game.paused = true;
				game.pause_state = 0;
			}
		}
		/// <summary>
		/// Turns by accel times the angle difference, clamped to ±cap radians per call. With accel
		/// 0.12, a difference of 1 turns 0.12, while a difference of 10 is clamped to 0.6. C#'s %
		/// keeps the sign, so the result lies in (-2π, 2π).
		/// </summary>
		public float SmoothTurnTowardsRotation( float cap, float accel, float rot, float current_rot ) {
			float diff = game.AngleDiff( rot, current_rot );
			diff = accel * diff;
			if( diff < -cap ) {
				diff = -cap;
			}
			else if( diff > cap ) {
				diff = cap;
			}
			return ( current_rot - ( diff ) ) % MathHelper.TwoPi;
		}
		/// <summary>
		/// This and the helpers below report whether the named button or menu state equals 1 on
		/// this player's controller.
		/// </summary>
		public bool Unpause() {
			if( input.Controllers[player_num].ButtonStart == 1 ) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Zeroes both motors directly; vibr_left and vibr_right are not changed.
		/// </summary>
		public void PauseVibration() {
			input.SetControllerVibration( player_num, 0, 0 );
		}
		public bool Select() {
			if( input.Controllers[player_num].ButtonStart == 1 || input.Controllers[player_num].ButtonA == 1 ) {
				return true;
			}
			return false;
		}
		public bool EasySelect() {
			if( input.Controllers[player_num].ButtonX == 1 ) {
				return true;
			}
			return false;
		}
		public bool Deselect() {
			if( input.Controllers[player_num].ButtonBack == 1 || input.Controllers[player_num].ButtonB == 1 ) {
				return true;
			}
			return false;
		}
		public bool MenuUp() {
			if( input.Controllers[player_num].MenuUp == 1 ) {
				return true;
			}
			return false;
		}
		public bool MenuDown() {
			if( input.Controllers[player_num].MenuDown == 1 ) {
				return true;
			}
			return false;
		}
		public bool MenuHidden() {
			if( input.Controllers[player_num].ButtonY == 1 ) {
				return true;
			}
			return false;
		}
	}
}
