/*
 * Keeps a fixed-size bucket of entity references for one grid cell. Each slot pairs an entity
 * index with its EntityType, and live entries are packed into slots 0..num_objs-1. Initialize must
 * run once to allocate the arrays before Reset, Add or Remove are used.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Fireball {
	public struct Cell {

		public const int MAX_OBJECTS = 64;
		public int num_objs;
		public int[] object_nums;
		public EntityType[] object_types;

		public void Initialize() {
			object_nums = new int[MAX_OBJECTS];
			object_types = new EntityType[MAX_OBJECTS];
			for( int a = 0; a < MAX_OBJECTS; ++a ) {
				object_nums[a] = -1;
				object_types[a] = EntityType.NONE;
			}
			num_objs = 0;
		}

		public void Reset() {
			for( int a = 0; a < MAX_OBJECTS; ++a ) {
				object_nums[a] = -1;
				object_types[a] = EntityType.NONE;
			}
			num_objs = 0;
		}

		public void Add( int obj_index, EntityType obj_type ) {
			// Once 64 entries are stored, further adds are silently dropped.
			if( num_objs < MAX_OBJECTS ) {
				object_nums[num_objs] = obj_index;
				object_types[num_objs] = obj_type;
				++num_objs;
			}
		}

		public void Remove( int obj_index, EntityType obj_type ) {
			// Swap-remove: the last live entry fills the hole, so entries stay packed but their
			// order changes. Only the first matching pair is removed.
			for( int a = 0; a < num_objs; ++a ) {
				if( object_nums[a] == obj_index && object_types[a] == obj_type ) {
					object_nums[a] = object_nums[num_objs - 1];
					object_types[a] = object_types[num_objs - 1];
					object_nums[num_objs - 1] = -1;
					object_types[num_objs - 1] = EntityType.NONE;
					--num_objs;
					return;
				}
			}
		}
	}
}
