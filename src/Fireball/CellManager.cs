/*
 * Splits the play area into a grid of Cell buckets for neighbourhood lookups. GetCellFromPosition
 * maps a world position to a flat cell index. AddEntity and RemoveEntity edit that cell's bucket,
 * and ResetCells empties every bucket. cell_offset holds the index deltas of the 3x3 block around
 * any cell.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Fireball {
	public class CellManager {

		public const int CELL_SIZE = 40;
		public static Vector2 CELL_CENTER = new Vector2( CELL_SIZE/2, CELL_SIZE/2 );
		/// <summary>
		/// Shifting by one and a half cells, then subtracting one cell index, puts cell boundaries
		/// at -20, 20, 60 and so on. It also keeps small negative coordinates from truncating
		/// toward zero.
		/// </summary>
		public static Vector2 CELL_OFFSET = new Vector2( CELL_SIZE + CELL_SIZE/2, CELL_SIZE + CELL_SIZE/2 );

		public Cell[] cells;
		public int num_cells;
		public int cell_rows;
		public int cell_cols;
		public int[] cell_offset;
		public BrivoLor game;

		public CellManager( BrivoLor g ) {
			game = g;
			cell_rows = 107;
			cell_cols = 82;
			num_cells = cell_rows * cell_cols;

			cell_offset = new int[9];

			// Flat-index deltas for the 3x3 block: ±1 steps along x and ±cell_rows steps along y,
			// matching the stride used in GetCellFromPosition. Entry 4 is the cell itself.
			cell_offset[0] = -cell_rows - 1;
			cell_offset[1] = -cell_rows;
			cell_offset[2] = -cell_rows + 1;

			cell_offset[3] = -1;
			cell_offset[4] = 0;
			cell_offset[5] = 1;

			cell_offset[6] = cell_rows - 1;
			cell_offset[7] = cell_rows;
			cell_offset[8] = cell_rows + 1;

			cells = new Cell[num_cells];
			for( int a = 0; a < num_cells; ++a ) {
				cells[a].Initialize();
			}

		}

		public void ResetCells() {
			for( int a = 0; a < num_cells; ++a ) {
				cells[a].Reset();
			}
		}

		public int GetCellFromPosition( Vector2 pos ) {
			Vector2 p = pos + CELL_OFFSET;
			// Example: pos (50, 10) becomes p (110, 70), so x = 2 - 1 = 1 and y = 1 - 1 = 0,
			// giving index 1.
			int x = (int)( p.X) / CELL_SIZE - 1;
			int y = (int)( p.Y) / CELL_SIZE - 1;

			return x + y * cell_rows;
		}
		
		/// <summary>
		/// No bounds check is made here, so cell_num must lie in 0..num_cells-1.
		/// </summary>
		public void AddEntity( int cell_num, int entity_num, EntityType entity_type ) {
			cells[cell_num].Add( entity_num, entity_type );
		}
		
		public void RemoveEntity( int cell_num, int entity_num, EntityType entity_type ) {
			cells[cell_num].Remove( entity_num, entity_type );
		}
	}
}
