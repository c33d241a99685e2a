/*
 * Owns a fixed pool of 400 Item objects that are allocated once and reused by switching alive on
 * and off. num_items counts alive slots, and next_item points at the slot the next CreateItem will
 * fill; FindNextItem moves that pointer after each creation. Update drives every alive item and
 * its collisions each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Fireball
{
    public class ItemManager
    {
        public static int MAX_ITEMS = 400;

        public int num_items;
        public int next_item;

        public Item[] item;

        public BrivoLor game;

        public ItemManager(BrivoLor g)
        {
            game = g;
            item = new Item[MAX_ITEMS];
            for (int i = 0; i < MAX_ITEMS; i++)
            {
                item[i] = new Item(game);
            }
        }

        public void DestroyAll()
        {
            for (int i = 0; i < MAX_ITEMS; i++)
            {
                if (item[i].alive)
                {
                    item[i].Destroy(-1);
                }
            }
            // Destroy(-1) already lowers num_items for each item; the count is set to 0 here
            // anyway so it ends at exactly zero.
            num_items = 0;
        }

        public void DestroyAllClear()
        {
            for (int i = 0; i < MAX_ITEMS; i++)
            {
                // Clears slots without calling Destroy, so no effects play and num_items is reset
                // directly.
                item[i].alive = false;
            }
            num_items = 0;
        }
        
        public void DestroyType(ItemType it, int p)
        {
            for (int i = 0; i < MAX_ITEMS; i++)
            {
                if (item[i].alive)
                {
                    if (item[i].type == it)
                    {
                        item[i].Destroy(p);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the slot at next_item and returns that slot's index to the caller.
        /// </summary>
        public int CreateItem(Vector2 pos, ItemType pt)
        {
            item[next_item].Create(pos, next_item, pt);
            num_items++;
            int this_item = next_item;
            FindNextItem();
            return this_item;
        }

        public void FindNextItem()
        {
            //THIS METHOD IS RESPONSIBLE FOR KICKING OUT THE OLD
            //WHEN MAX_ITEMS IS REACHED and there are no open spots

            if (num_items < MAX_ITEMS)
            {
                // Scans circularly from next_item for a free slot; offset 0 is the slot just
                // filled, so it is skipped as alive. With next_item 398 and slots 398 and 399
                // alive, slot 0 is chosen.
                for (int i = 0; i < MAX_ITEMS; i++)
                {
                    if (!item[(next_item + i) % MAX_ITEMS].alive)
                    {
                        next_item = (next_item + i) % MAX_ITEMS; 
                        break;
                    }
                }
            }
            else
            {
                // When the pool is full, the pointer moves to the next slot holding a SPARK so
                // that slot is overwritten in place; after MAX_ITEMS tries it stops at whatever
                // slot it reached. num_items is lowered first so CreateItem's increment keeps the
                // count at MAX_ITEMS.
                next_item = (next_item + 1) % MAX_ITEMS;
                int tries = 0;
                while (item[next_item].type != ItemType.SPARK && tries++ < MAX_ITEMS)
                {
                    next_item = (next_item + 1) % MAX_ITEMS;
                }
                num_items--;
            }
        }

        public void Update()
        {            
            for (int i = 0; i < MAX_ITEMS; i++)
            {
                if (item[i].alive)
                {
                    item[i].Update();
                    // Border checks run only while the item is still moving.
                    if (item[i].speed > 0.001f)
                    {
                        item[i].CollideWithBorders();
                    }
                    // Black holes are skipped because they affect players through PullEverything
                    // instead.
                    if (item[i].type != ItemType.BLACKHOLE)
                    {
                        item[i].CollideWithPlayers();
                    }
                }
            }
        }

        /// <summary>
        /// Returns 1 if any alive item has the type and 0 otherwise, so it is a presence flag
        /// rather than a count.
        /// </summary>
        public int CurrentPowerups(ItemType it)
        {
            for (int i = 0; i < MAX_ITEMS; i++)
            {
                if (item[i].alive && item[i].type == it) return 1;
            }

            return 0;
        }

    }
}
