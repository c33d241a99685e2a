/*
 * Holds the movement and collision state that entities share. Callers add to movement,
 * UpdateMotionSimple applies it to position, and CollideWithBorders pushes the entity back inside
 * the arena and reflects its motion. UpdateCell keeps the cell grid's listing in step with
 * position. cell is the grid slot the entity is registered in, with -1 meaning none, and
 * RemoveCell takes it out of the grid.
 */
using Microsoft.Xna.Framework;

namespace Fireball {
	public class EntityBase {

		public BrivoLor game;
		public Vector2 position;
		public Vector2 movement;
		public Vector2 direction;
		public float speed;
		public float max_speed;
		public float size;
		public float rotation;
		public bool alive;
		public int entity_num;
		public EntityType entity_type;
		public int cell = -1;

		public void AddMotion( Vector2 m ) {
			movement += m;
		}

		/// <summary>
		/// This also recomputes speed and the unit direction; zero movement leaves direction at
		/// zero instead of dividing by zero.
		/// </summary>
		public void AddMotionUpdate( Vector2 m ) {
			movement += m;
			speed = movement.Length();
			direction = speed > 0f ? movement / speed : Vector2.Zero;
		}

		public void UpdateMotionSimple() {
			position += movement;
		}

		//keeps the entity inside the arena and its rounded corners; true when it touched a wall
		public bool CollideWithBorders() {
			bool hit = false;
			if( position.X < game.arena_left + size ) {
				position.X = game.arena_left + size;
				hit = Bounce( Vector2.UnitX );
			}
			else if( position.X > game.arena_right - size ) {
				position.X = game.arena_right - size;
				hit = Bounce( -Vector2.UnitX );
			}
			if( position.Y < game.arena_top + size ) {
				position.Y = game.arena_top + size;
				hit = Bounce( Vector2.UnitY );
			}
			else if( position.Y > game.arena_bottom - size ) {
				position.Y = game.arena_bottom - size;
				hit = Bounce( -Vector2.UnitY );
			}

			// c is the position clamped to the rectangle inset by arena_corner. Away from the
			// corners d is zero; near a corner d points toward that inner corner point. With k=50
			// and size=10, an entity 45 away is placed 40 away.
			float k = game.arena_corner;
			Vector2 c = Vector2.Clamp( position, new Vector2( game.arena_left + k, game.arena_top + k ), new Vector2( game.arena_right - k, game.arena_bottom - k ) );
			Vector2 d = c - position;
			float l = d.Length();
			if( l > k - size ) {
				d /= l;
				position = c - d * ( k - size );
				hit = Bounce( d );
			}
			return hit;
		}

		//reflects the motion off a wall whose inward normal is n
		private bool Bounce( Vector2 n ) {
			// Only the part moving into the wall is flipped, and motion already leaving the wall
			// is kept. Movement (-3,1) on the left wall becomes (3,1), while (3,1) stays as it is.
			float d = Vector2.Dot( movement, n );
			if( d < 0f ) {
				movement -= n * ( 2f * d );
			}
			d = Vector2.Dot( direction, n );
			if( d < 0f ) {
				direction -= n * ( 2f * d );
			}
			return true;
		}

		//keeps the entity listed in the cell grid under its position
		public void UpdateCell() {
			int c = game.cell_manager.GetCellFromPosition( position );
			// The grid is touched only when the cell changes, so staying inside one cell costs no
			// remove and add.
			if( c != cell ) {
				RemoveCell();
				game.cell_manager.AddEntity( c, entity_num, entity_type );
				cell = c;
			}
		}

		public void RemoveCell() {
			if( cell > -1 ) {
				game.cell_manager.RemoveEntity( cell, entity_num, entity_type );
				cell = -1;
			}
		}
	}
}
