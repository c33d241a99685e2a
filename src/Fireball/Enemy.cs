/*
 * Holds one pooled enemy's state and behaviour. EnemyManager reuses each instance, so Create
 * resets every per-life field before choosing the type's texture, size, colours and flags. Each
 * frame Update fades the enemy in, steers it by type, separates it from neighbours found through
 * the cell grid, moves and bounds it, and tests contact with players. ApplyDamage and Destroy mark
 * an enemy dying and take it off the grid; Update then fades and grows it until alpha reaches zero
 * and alive is cleared. A bomb is not killed by damage but primed through detonate, and Update
 * calls Explode once detonate reaches 1.
 */
using System;

using Microsoft.Xna.Framework;

namespace Fireball
{
    public class Enemy : EntityBase
    {
        /// <summary>
        /// BOMB_TRIGGER is the player distance that primes a bomb in CollideWithPlayers. BOMB_RANGE
        /// is passed to CreateExplosion in Explode, with twice its value as the second radius.
        /// </summary>
        public const float BOMB_TRIGGER = 110f;
        public const float BOMB_RANGE = 250f;

        public EnemyType type;
        /// <summary>
        /// Create sets texture_index2 and texture_index3 to the two TextureList entries that follow
        /// texture_index.
        /// </summary>
        public int texture_index, texture_index2, texture_index3;

        public float alpha;

        public Color color, color2;
        public Vector2 scale;

        public bool dying, boss, large, stationary;
        /// <summary>
        /// Per-type value set in Create: 1 by default, 0.8 for a hunter, 0.3 for a shell and 0 for
        /// a bomb.
        /// </summary>
        public float push;
        /// <summary>
        /// Runs from 0 to 1. CollideWithPlayers raises and lowers it, ApplyDamage sets it straight
        /// to 1, and Update explodes the bomb once it reaches 1.
        /// </summary>
        public float detonate;
        /// <summary>
        /// Reset to 1 in Create; Explode multiplies the score by it and passes it to
        /// CreateExplosion.
        /// </summary>
        public int bomb_multiplier;

        public Enemy(BrivoLor g)
        {
            game = g;
        }

        //ENEMY METHODS

        public void Create(Vector2 pos, float rot, int e_num, EnemyType et)
        {
            // Because of pooled reuse, every field a previous life could have changed is reset
            // here. This includes alpha at 0, so Update fades the enemy in from transparent.
            position = pos;
            rotation = rot;
            entity_num = e_num;
            entity_type = EntityType.ENEMY;
            type = et;
            alive = true;
            dying = false;
            boss = false;
            large = false;
            stationary = false;
            push = 1f;
            detonate = 0f;
            bomb_multiplier = 1;
            alpha = 0f;

            speed = 0f;
            movement = Vector2.Zero;
            // Shells steer by nothing else, so this heading taken from the spawn rotation is the
            // line they drift along until a wall reflects it.
            direction = game.AngleToVector(rot);

            switch (type)
            {
                case EnemyType.SWARM:
                    texture_index = (int)TextureList.ENEMY_SNOWBALL;
                    size = 14f;
                    scale.X = scale.Y = 0.22f;
                    color = game.C_blue5;
                    color2 = game.C_white6;
                    break;

                case EnemyType.HUNTER:
                    texture_index = (int)TextureList.ENEMY_ICECUBE;
                    size = 16f;
                    scale.X = scale.Y = 0.25f;
                    color = game.C_aqua4;
                    color2 = game.C_aqua6;
                    push = 0.8f;
                    break;

                case EnemyType.SHELL:
                    texture_index = (int)TextureList.ENEMY_SHELL;
                    size = 28f;
                    scale.X = scale.Y = 0.45f;
                    color = game.C_blue4s;
                    color2 = game.C_blue6;
                    large = true;
                    push = 0.3f;
                    break;

                case EnemyType.BOMB:
                    texture_index = (int)TextureList.ENEMY_BURST;
                    size = 22f;
                    scale.X = scale.Y = 0.35f;
                    color = game.C_pink4;
                    color2 = game.C_pink6;
                    stationary = true;
                    push = 0f;
                    break;
            }
            // Relies on each enemy type's three textures sitting one after another in TextureList.
            texture_index2 = texture_index + 1;
            texture_index3 = texture_index + 2;

            // The enemy enters the cell grid here, so AvoidEnemies of its neighbours can find it.
            // After a previous death's RemoveCell, cell is -1 and never matches, so the enemy is
            // always added.
            UpdateCell();

            // At most one spawn cue plays until something resets game.sound_spawn, so mass spawns
            // do not stack the sound.
            if (game.sound_spawn < 1)
            {
                game.audio.PlayCue("enemy_spawn");
                game.sound_spawn++;
            }
        }

        //reward: killed by the player (counts toward the kill goal, drops a spark; a bomb explodes)
        //raw: plain shatter without the flash and streaks (outer blast ring, blackholes, sweeps)
        public void Destroy(bool reward, bool raw)
        {
            // This guard makes repeated calls harmless: a dead slot or an enemy already dying is
            // ignored, which lets DestroyAllExplode call Destroy on every slot.
            if (alive && !dying)
            {
                dying = true;
                // Leaving the grid at once means neighbours stop separating from an enemy that is
                // only fading out.
                RemoveCell();

                // A rewarded bomb shows only its blast and returns early: no shards, no death cue,
                // no kill count and no spark. An unrewarded bomb falls through to the ordinary
                // shatter.
                if (type == EnemyType.BOMB && reward)
                {
                    game.particle_manager[(int)ParticleType.BG_CIRCLE].CreateBGExplosion(position, game.C_pink3, game.C_pink5, 1.0f, 1.2f, 1.5f, 2f, 0.8f);
                    game.particle_manager[(int)ParticleType.BG_CONE].CreateSimpleExplosion(position, 1, game.C_pink4, game.C_white6, 0.5f, 0.02f, 0.025f, 1.2f, 1.4f, 0.6f);
                    game.particle_manager[(int)ParticleType.HOT_SPARK].CreateSimpleExplosionOffset(position, 30, game.C_pink4, game.C_yellow5, 2f, 5f, 0.06f, 0.08f, -0.0012f, -0.001f, 0.3f, 0.4f, 0.9f, 15f);
                    game.particle_manager[(int)ParticleType.RING].CreateSimpleExplosion(position, 1, game.C_pink5, game.C_white6, 0.1f, 0.05f, 0.06f, 1.5f, 2f, 0.8f);
                    game.camera.PlayShake(CameraShakeType.BIG_EXPLOSION, 0.5f, true);
                    game.ClosestPlayer(position).PlayShake(VibrationType.ENEMY_EXPLODE, 0.8f, false);
                    game.ScreenFlash(0.05f);
                    if (game.sound_bomb_die < 1)
                    {
                        game.audio.PlayCue("bomb_die");
                        game.sound_bomb_die++;
                    }
                    return;
                }

                // A raw death bursts 3 shards instead of 8, with the spread scaled by half the
                // enemy's size.
                game.particle_manager[(int)ParticleType.ICE_SPARK].CreateShardExplosion(position, raw ? 3 : 8, color, color2, 1f, 4f, 0.25f, 0.4f, -0.006f, -0.004f, size * 0.5f);
                if (!raw)
                {
                    // The circle sizes grow with size: a shell of size 28 gets 0.24 and 0.29, a
                    // swarm of size 14 gets 0.17 and 0.22.
                    game.particle_manager[(int)ParticleType.BG_CIRCLE].CreateBGExplosion(position, color, color2, 0.1f + size * 0.005f, 0.15f + size * 0.005f, 1.5f, 2f, 0.5f);
                    game.particle_manager[(int)ParticleType.COLD_STREAK].CreateStreakExplosion(position, 6, color, color2, 2f, 5f, 0.1f, 0.2f, -0.004f, -0.003f, size * 0.5f);
                    if (large)
                    {
                        // Only a non-raw large death stuns nearby enemies and shakes the camera,
                        // so clearing many shells raw avoids a chain of stuns and shakes.
                        game.StunNearbyEnemies(position, 120f, 4f);
                        game.camera.PlayShake(CameraShakeType.ENEMY_DIE, 0.3f, true);
                    }
                }

                if (large)
                {
                    if (game.sound_large_die < 1)
                    {
                        game.audio.PlayCue("enemy_large_die");
                        game.sound_large_die++;
                    }
                }
                else if (game.sound_small_die < 2)
                {
                    game.audio.PlayCue("enemy_die");
                    game.sound_small_die++;
                }

                // Only rewarded non-bomb kills count toward enemies_killed and drop a SPARK item.
                if (reward && type != EnemyType.BOMB)
                {
                    game.enemies_killed++;
                    game.item_manager.CreateItem(position, ItemType.SPARK);
                }
            }
        }

        //explosions kill an enemy at once; a bomb detonates on its next update (its bomb_multiplier set by the explosion)
        public void ApplyDamage(float damage, bool raw)
        {
            if (alive && !dying)
            {
                if (type == EnemyType.BOMB)
                {
                    // The bomb is not destroyed here; it explodes on its next Update. The damage
                    // amount is not used for any type.
                    detonate = 1f;
                }
                else
                {
                    Destroy(true, raw);
                }
            }
        }

        public void Explode()
        {
            Destroy(true, false);
            // kills is the count CreateExplosion returns, and it drives the combo, the score and
            // the super-spark check below.
            int kills = game.CreateExplosion(position, BOMB_RANGE, BOMB_RANGE * 2f, 1.5f, true, bomb_multiplier);
            game.AddCombo(kills);
            // (kills + 1) / 2 is integer division. At multiplier 1, 3 kills give 3*2*10 = 60, 4
            // kills give 4*2*10 = 80 and 5 kills give 5*3*10 = 150; at multiplier 2, 5 kills give
            // 300.
            game.AddScore(kills * ((kills + 1) / 2) * 10 * bomb_multiplier);

            // A combo meter appears when anything died or the multiplier is above 1, even at zero
            // kills. When CreateUIElement returns -1, no meter is set up.
            if (kills > 0 || bomb_multiplier > 1)
            {
                int i = game.ui_manager[0].CreateUIElement(position, UIManager.SORT_MEDIUM2, UIElementType.COMBO_METER, kills.ToString());
                if (i > -1)
                {
                    game.ui_manager[0].ui_element[i].total = kills;
                    game.ui_manager[0].ui_element[i].tex_index = bomb_multiplier;
                    game.ui_manager[0].ui_element[i].PostInitialize();
                }
            }

            // A blast of at least SuperComboSize kills also drops a SUPERSPARK at the bomb's
            // position.
            if (kills >= game.SuperComboSize())
            {
                game.item_manager.CreateItem(position, ItemType.SUPERSPARK);
            }
        }

        public void Update()
        {
            if (dying)
            {
                // A dying enemy fades five times faster than the normal fade-in, starting from its
                // current alpha, and grows 3% per update. alive is cleared only when alpha reaches
                // zero, so the pool slot stays taken until the fade ends.
                alpha -= BrivoLor.FRAMETIME * 5f;
                scale *= 1.03f;
                if (alpha <= 0f)
                {
                    alive = false;
                }
                return;
            }

            // Fade-in is capped at fully opaque.
            alpha = Math.Min(1f, alpha + BrivoLor.FRAMETIME * 2f);

            switch (type)
            {
                case EnemyType.SWARM:
                    Chase(game.ClosestPlayerPosition(position), 2f * game.d_swarm_move);
                    break;

                case EnemyType.HUNTER:
                    Player p = game.ClosestPlayer(position);
                    // The hunter aims ahead of the player by 15 updates of the player's current
                    // movement. For example, a player at (100,0) moving (2,0) is chased at
                    // (130,0).
                    Chase(p.position + p.movement * 15f, 3f * game.d_hunter_move);
                    break;

                case EnemyType.SHELL:
                    // A shell ignores players and eases toward a steady velocity of
                    // direction*2.5*d_shell_move, keeping 95% of its old movement each update.
                    movement = movement * 0.95f + direction * (0.05f * 2.5f * game.d_shell_move);
                    rotation += 0.02f;
                    break;

                case EnemyType.BOMB:
                    rotation += 0.005f;
                    // The return skips movement and player contact for this update, because
                    // Explode has already set the bomb dying.
                    if (detonate >= 1f)
                    {
                        Explode();
                        return;
                    }
                    break;
            }

            // Stationary bombs skip separation, motion and walls, but they still touch players
            // below.
            if (!stationary)
            {
                AvoidEnemies();
                UpdateMotionSimple();
                // Walls clamp the position before UpdateCell, so the grid records the cell of the
                // corrected position.
                if (CollideWithBorders() && type == EnemyType.SHELL && game.sound_hit < 1)
                {
                    game.audio.PlayCue("shell_hit");
                    game.sound_hit++;
                }
                UpdateCell();
            }

            CollideWithPlayers();
        }

        public void Chase(Vector2 target, float spd)
        {
            // Normalization is skipped when the target is exactly at the position, because a zero
            // vector cannot be normalized.
            direction = target - position;
            if (direction != Vector2.Zero)
            {
                direction.Normalize();
            }
            // Each update keeps 95% of movement and adds 5% of spd along the heading, so speed
            // settles at spd. A swarm with d_swarm_move 1 approaches speed 2.
            movement = movement * 0.95f + direction * (spd * 0.05f);
        }

        //separation from the enemies in the nine cells around this one
        public void AvoidEnemies()
        {
            CellManager cm = game.cell_manager;
            // cell_offset supplies nine index offsets around the current cell; this assumes the
            // enemy is registered in the grid.
            for (int c = 0; c < 9; c++)
            {
                int n = cell + cm.cell_offset[c];
                for (int j = 0; j < cm.cells[n].num_objs; j++)
                {
                    int e = cm.cells[n].object_nums[j];
                    if (cm.cells[n].object_types[j] == EntityType.ENEMY && e != entity_num)
                    {
                        Vector2 dif = position - game.enemy_manager.enemy[e].position;
                        float r = size + game.enemy_manager.enemy[e].size;
                        float dist = dif.LengthSquared();
                        // The dist > 0 test skips exact overlaps, where no push direction exists.
                        // Each overlapping neighbour adds a push of length 0.15 away from it: two
                        // swarms of size 14 that are 20 apart overlap, since 20 < 28, and each
                        // gets 0.15.
                        if (dist < r * r && dist > 0f)
                        {
                            AddMotion(dif * (0.15f / (float)Math.Sqrt(dist)));
                        }
                    }
                }
            }
        }

        //touching kills the player; a bomb builds its detonation while a player stays within BOMB_TRIGGER
        public void CollideWithPlayers()
        {
            bool near = false;
            for (int i = 0; i < PlayerManager.MAX_PLAYERS; i++)
            {
                Player p = game.player_manager.player[i];
                if (p.alive)
                {
                    // Squared distances avoid a square root; they are compared with squared radii.
                    float dist = (p.position - position).LengthSquared();
                    if (dist < (size + p.size) * (size + p.size))
                    {
                        // Any enemy type, bombs included, damages a living player it touches.
                        p.ApplyDamage(position, direction, false);
                    }
                    if (dist < BOMB_TRIGGER * BOMB_TRIGGER)
                    {
                        near = true;
                    }
                }
            }

            if (type == EnemyType.BOMB)
            {
                // The charge builds at 2*FRAMETIME per update while a player is near and drains at
                // half that rate otherwise, so a brief visit leaves part of it.
                detonate = near ? Math.Min(1f, detonate + BrivoLor.FRAMETIME * 2f) : Math.Max(0f, detonate - BrivoLor.FRAMETIME);
            }
        }
    }
}
