/*
 * Owns a fixed pool of MAX_ENEMIES Enemy objects, all created up front and reused. An enemy's
 * array index is also its entity_num, the id the cell grid stores. CreateEnemy hands out the first
 * free slot, Update steps every live enemy, and SortEnemies rebuilds sorter and num_enemies as the
 * draw list. DestroyAll drops everything from the grid without effects, while DestroyAllExplode
 * shatters the live enemies without reward.
 */
using Microsoft.Xna.Framework;

namespace Fireball
{
    public class EnemyManager
    {
        /// <summary>
        /// The arrays are sized from this value in the constructor, so changing it afterwards does
        /// not resize them.
        /// </summary>
        public static int MAX_ENEMIES = 400;

        public int num_enemies;

        public Enemy[] enemy;
        public int[] sorter;

        public BrivoLor game;

        public EnemyManager(BrivoLor g)
        {
            game = g;
            enemy = new Enemy[MAX_ENEMIES];
            sorter = new int[MAX_ENEMIES];
            for (int i = 0; i < MAX_ENEMIES; i++)
            {
                enemy[i] = new Enemy(game);
            }
        }

        public void DestroyAll()
        {
            for (int i = 0; i < MAX_ENEMIES; i++)
            {
                // Each enemy leaves the grid before alive is cleared; RemoveCell does nothing for
                // slots whose cell is already -1.
                enemy[i].RemoveCell();
                enemy[i].alive = false;
            }
            num_enemies = 0;
        }

        public void DestroyAllExplode()
        {
            for (int i = 0; i < MAX_ENEMIES; i++)
            {
                // Destroy ignores dead and dying slots, so only live enemies shatter here, and
                // they still fade out before their slots free up.
                enemy[i].Destroy(false, true);
            }
        }

        //returns the enemy's index, or -1 when the list is full or d_max_non_bombs are alive
        public int CreateEnemy(Vector2 pos, float rot, EnemyType et)
        {
            int non_bombs = 0;
            int free = -1;
            for (int i = 0; i < MAX_ENEMIES; i++)
            {
                if (enemy[i].alive)
                {
                    if (enemy[i].type != EnemyType.BOMB)
                    {
                        non_bombs++;
                    }
                }
                else if (free < 0)
                {
                    free = i;
                }
            }

            // Bombs ignore the d_max_non_bombs cap. Dying enemies still count as alive, so they
            // hold both a slot and a place under the cap.
            if (free < 0 || (et != EnemyType.BOMB && non_bombs >= game.d_max_non_bombs))
            {
                return -1;
            }
            enemy[free].Create(pos, rot, free, et);
            return free;
        }

        public void Update()
        {
            for (int i = 0; i < MAX_ENEMIES; i++)
            {
                if (enemy[i].alive)
                {
                    enemy[i].Update();
                }
            }
        }

        //draw order: bombs below the others
        public void SortEnemies()
        {
            // num_enemies is refreshed only here, so it reflects the last sort rather than the
            // current pool.
            num_enemies = 0;
            for (int i = 0; i < MAX_ENEMIES; i++)
            {
                if (enemy[i].alive && enemy[i].type == EnemyType.BOMB)
                {
                    sorter[num_enemies++] = i;
                }
            }
            for (int i = 0; i < MAX_ENEMIES; i++)
            {
                if (enemy[i].alive && enemy[i].type != EnemyType.BOMB)
                {
                    sorter[num_enemies++] = i;
                }
            }
        }
    }
}
