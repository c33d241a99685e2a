/*
 * Defines a pooled pickup or hazard that the item manager creates in place, updates each frame and
 * retires by clearing alive. Create resets every shared field and then sets textures, colours,
 * scale, size and timer for each type; black holes also spawn particles and record their slot in
 * the game. Update fades the item in, slows and moves it, then runs a two-phase countdown. When
 * timer first drops below zero the item enters fade_die with timer set to 1, alpha then follows
 * timer down, and the next drop below zero destroys it. Black holes pull in nearby enemies and
 * players each frame, while sparks and super sparks are collected through CollideWithPlayers.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Fireball
{

    public class Item : EntityBase
    {
        public int attract_player = -1;

        public int item_num;
        public int texture_index, texture_index2, texture_index3;
        
        public float alpha;
        
        public Color color, color2, color3, color4;
        public Vector2 scale, scale2;
        
        public float pulse, pulse_out;
        public float fade_speed;
        public float timer;

        public ItemType type;

        public bool fade_die, alternate;
        public bool flicker;

        public int button_id = -1;
        public float accel;

        public Item(BrivoLor g)
        {
            game = g;
        }

        //ITEM METHODS

        public void Destroy(int p)
        {
            // p is the index of the collecting player or -1; only p > -1 plays the pickup effects
            // and sound, so timeouts and clears pass -1 to vanish silently. The alive check keeps
            // a second call from lowering the manager's count twice.
            if (alive)
            {
                if (p > -1)
                {
                    switch (type)
                    {
                        case ItemType.SPARK:
                            game.particle_manager[(int)ParticleType.BG_CIRCLE].CreateBGExplosion(position, game.C_red4, game.C_orange4, 0.3f, 0.4f, 0.6f, 1.0f, 0.3f);
                            game.particle_manager[(int)ParticleType.HOT_SPARK].CreateSimpleExplosion(position, 1, game.C_orange5, game.C_yellow5, 
                                game.RandomRange(0.06f, 0.08f), 0.003f, 0.004f, 3f, 4f, 2f);
                            // sound_shield limits the pickup sound: it plays only while the
                            // counter is below 1 and raises it here, so further sparks stay silent
                            // until the counter is below 1 again.
                            if (game.sound_shield < 1)
                            {
                                game.audio.PlayCue("pickup_gold");
                                game.sound_shield++;
                            }
                            break;
                        case ItemType.SUPERSPARK:
                            game.particle_manager[(int)ParticleType.BG_CIRCLE].CreateBGExplosion(position, game.C_orange5, game.C_yellow5, 0.5f, 0.6f, 0.8f, 1.0f, 0.8f);
                            game.audio.PlayCue("enemy_boss_die");
                            break;
                    }
                }
                // Keeps ItemManager.num_items in step with the number of alive slots, which
                // FindNextItem relies on to know whether the pool is full.
                game.item_manager.num_items--;
                alive = false;
            }
        }

        /// <summary>
        /// Reinitialises a pooled slot in place, so every field a type may change is reset here
        /// first; i_num is the slot index, which also becomes entity_num and sets per-item phases.
        /// </summary>
        public void Create(Vector2 pos, int i_num, ItemType it)
        {
            position = pos;
            item_num = i_num;
            entity_num = item_num;
            size = 10;
            scale.X = scale.Y = 0.3f;
            scale2.X = scale2.Y = 0.3f;
            alpha = 0f;
            timer = 0f;
            type = it;
            rotation = 0f;
            alive = true;
            fade_die = false;
            flicker = false;
            alternate = false;
            fade_speed = 2f;
            pulse_out = 0f;
            attract_player = -1;

            speed = 0f;
            accel = 0f;
            movement = direction = Vector2.Zero;

            switch (type)
            {


                case ItemType.BLACKHOLE:
                    texture_index = (int)TextureList.ITEM_BLACKHOLE;
                    texture_index2 = (int)TextureList.ITEM_BLACKHOLE_H;
                    texture_index3 = (int)TextureList.ITEM_BLACKHOLE_N;

                    scale.X = scale.Y = 1.18f;
                    scale2.X = scale2.Y = 1.1f;

                    size = 0f;

                    color = game.C_red1;
                    color2 = game.C_pink1;
                    color3 = game.C_red4;
                    color4 = game.C_pink5;

                    // Gives a lifetime of ten units, counted down by FRAMETIME in Update, followed
                    // by one more unit of fade.
                    timer = 10f;
                    game.blackhole_num = item_num;

                    game.audio.PlayCue("blackhole_spawn");

                    game.particle_manager[(int)ParticleType.BG_CIRCLE].CreateSimpleExplosion(position, 1, game.C_red4, game.C_pink5, 0.1f, 0.04f, 0.045f, 0.8f, 0.9f, 1.1f);
                    game.particle_manager[(int)ParticleType.HOT_SPARK].CreateSimpleExplosion(position, 1, game.C_pink4, game.C_red4, 0.1f, 0.04f, 0.05f, 0.4f, 0.5f, 0.6f);
                    game.particle_manager[(int)ParticleType.HOT_STREAK].CreateSimpleExplosionOffset(position, 60, game.C_red4, game.C_pink5, 3f, 4f, 0.08f, 0.09f, -0.0012f, -0.001f, 0.4f, 0.6f, 0.9f, 15f);
                    game.particle_manager[(int)ParticleType.HOT_STREAK].CreateSimpleExplosionOffset(position, 40, game.C_red4, game.C_pink5, 5f, 8f, 0.08f, 0.09f, -0.0012f, -0.001f, 0.4f, 0.6f, 0.9f, 20f);
                    break;

                case ItemType.SPARK:
                    texture_index = (int)TextureList.FX_BALL;
                    texture_index2 = (int)TextureList.FX_BALL;

                    scale.X = scale.Y = 0.13f;
                    scale2.X = scale2.Y = 0.06f;

                    size = 14;

                    color = game.C_yellow6;
                    color2 = game.C_orange4;
                    color3 = game.C_red4;
                    color4 = game.C_orange5;

                    // Derives a phase from the slot index so sparks from neighbouring slots pulse,
                    // live and scatter differently: slot 7 gives 7 - 2π ≈ 0.717, a timer of about
                    // 10.36 and a launch speed of about 2.36.
                    pulse = item_num % (float)(2*Math.PI);
                    timer = 10f + pulse * 0.5f;
                    AddMotionUpdate(game.RandomUnitVector() * (2f + pulse * 0.5f));
                    break;

                case ItemType.SUPERSPARK:
                    texture_index = (int)TextureList.GRADIENT_CIRCLE;
                    texture_index2 = (int)TextureList.FX_RING2;

                    scale.X = scale.Y = 0.04f;
                    scale2.X = scale2.Y = 0.09f;

                    size = 45;

                    color = game.C_yellow5;
                    color2 = game.C_orange5;
                    color3 = game.C_orange6;
                    color4 = game.C_yellow6;

                    // Picks a random starting phase; the lifetime of 60 + pulse is then counted
                    // down at twice FRAMETIME per frame.
                    pulse = game.RandomRange(0f, (float)(2 * Math.PI));
                    timer = 60f + pulse;

                    game.audio.PlayCue("pickup_gold_large");
                    break;
            }
        }

        public void Update()
        {
            // Fades in from alpha 0 at fade_speed per unit of FRAMETIME, so with fade_speed 2 it
            // is opaque once the accumulated frame time reaches 0.5; during fade_die, timer drives
            // alpha instead.
            if (!fade_die)
            {
                if (alpha < 1f)
                {
                    alpha = Math.Min(1f, alpha + BrivoLor.FRAMETIME * fade_speed);
                }
            }

            // Speed loses 2% per frame, so 1.0 falls to about 0.82 after 10 frames (0.98^10), and
            // ItemManager stops border checks once it drops to 0.001 or below.
            speed *= 0.98f;
            movement = direction * speed;
            UpdateMotionSimple();
            Vector2 dir_vec = Vector2.Zero;

            switch (type)
            {
                case ItemType.BLACKHOLE:
                    pulse = (pulse + 0.005f) % (float)(2.0 * Math.PI);
                    // Uses the game-wide pulse rather than this item's own, so the black hole's
                    // glow follows the game's shared pulse.
                    pulse_out = .5f + (.5f * (float)Math.Sin(game.pulse));
                    rotation = pulse;
                    timer -= BrivoLor.FRAMETIME;
                    // The arguments are squared distances: alpha scales the pull so it is weak
                    // while fading in or out, 22500 is a 150-unit kill radius and 250000 a
                    // 500-unit pull radius.
                    PullEverything(alpha, 22500, 250000);
                    dir_vec.X = 0.018f;
                    dir_vec.Y = 0.2f;
                    game.particle_manager[(int)ParticleType.HOT_STREAK].CreateStreakWell(position, 1, 550, 4*alpha, 6*alpha, game.C_pink3, game.C_red3, -0.005f, -0.004f, dir_vec, -0.9f, 0);
                    game.particle_manager[(int)ParticleType.HOT_STREAK].CreateStreakWell(position, 1, 450, 5*alpha, 7*alpha, game.C_pink4, game.C_red4, -0.005f, -0.004f, dir_vec, -1f, 0);
                    if (fade_die)
                    {
                        // Once fading out, timer runs from 1 down toward 0, so alpha falls with
                        // it.
                        alpha = timer;
                    }
                    if (timer < 0)
                    {
                        if (!fade_die)
                        {
                            // Entering the fade phase plays the death cue once and grants one
                            // extra unit of timer; the next time timer goes negative, the item is
                            // removed.
                            game.audio.PlayCue("blackhole_die");
                            fade_die = true;
                            timer = 1f;
                        }
                        else
                        {
                            Destroy(-1);
                        }
                    }
                    break; 


                case ItemType.SPARK:
                    pulse = (pulse + 0.025f) % (float)(2.0 * Math.PI);
                    pulse_out = .5f + (.5f * (float)Math.Sin(pulse));
                    rotation = pulse;
                    // Sparks count down at twice FRAMETIME, so their roughly ten-unit timer lasts
                    // about half as long as the black hole's.
                    timer -= BrivoLor.FRAMETIME * 2f;
                    if (fade_die)
                    {
                        alpha = timer;
                    }
                    if (timer < 0)
                    {
                        if (!fade_die)
                        {
                            fade_die = true;
                            timer = 1f;
                        }
                        else
                        {
                            Destroy(-1);
                        }
                    }
                    break;

                case ItemType.SUPERSPARK:
                    pulse = (pulse + 0.02f) % (float)(2.0 * Math.PI);
                    pulse_out = .5f + (.5f * (float)Math.Sin(pulse));
                    rotation = pulse;

                    // Spawns the cone particle on only one frame in three, chosen by slot index so
                    // different super sparks emit on different frames.
                    if (game.frame_counter_3 == item_num % 3)
                    {
                        game.particle_manager[(int)ParticleType.BG_CONE].CreateSimpleExplosion(position, 1, game.C_red4, game.C_yellow5, scale2.X * 0.8f, 0.005f, 0.008f, 0.9f, 1.5f, 0.6f);
                    }

                    timer -= BrivoLor.FRAMETIME * 2f;
                    if (fade_die)
                    {
                        alpha = timer;
                    }

                    // With under 10 units left, flicker toggles every frame and the inner scale is
                    // re-rolled between 0.035 and 0.05 on every other frame as the item nears
                    // expiry.
                    if (timer < 10f)
                    {
                        flicker = !flicker;
                        if (!flicker)
                        {
                            scale.X = scale.Y = game.RandomRange(0.035f, 0.05f);
                        }
                    }

                    if (timer < 0)
                    {
                        if (!fade_die)
                        {
                            fade_die = true;
                            timer = 1f;
                        }
                        else
                        {
                            Destroy(-1);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Compares squared distances throughout. Enemies inside range_sq are destroyed, and those
        /// inside pull_range_sq are pushed toward the item with force 4 * strength divided by their
        /// size, so larger enemies move less. Players inside range_sq take damage, and those in the
        /// pull band are drawn in at 0.5 * strength.
        /// </summary>
        public void PullEverything(float strength, float range_sq, float pull_range_sq)
        {
            Vector2 dif = Vector2.Zero;
            float dist;

            for (int i = 0; i < EnemyManager.MAX_ENEMIES; i++)
            {
                if (game.enemy_manager.enemy[i].alive)
                {
                    dif = position - game.enemy_manager.enemy[i].position;
                    dist = dif.LengthSquared();
                    if (dist < range_sq)
                    {
                        game.enemy_manager.enemy[i].Destroy(false, true);
                    }
                    else if (dist < pull_range_sq)
                    {
                        dif.Normalize();
                        game.enemy_manager.enemy[i].AddMotion(dif * (4f * strength / game.enemy_manager.enemy[i].size));
                    }
                }                
            }

            for (int i = 0; i < PlayerManager.MAX_PLAYERS; i++)
            {
                if (game.player_manager.player[i].alive)
                {
                    // For players the difference runs from item to player, so the negative factor
                    // below turns the push back toward the item.
                    dif = game.player_manager.player[i].position - position;
                    dist = dif.LengthSquared();
                    if (dist < range_sq)
                    {
                        game.player_manager.player[i].ApplyDamage(position, direction, false);
                    }
                    else if (dist < pull_range_sq)
                    {
                        dif.Normalize();
                        game.player_manager.player[i].AddMotion(dif * -0.5f * strength);
                    }
                }
            }
        }

        /// <summary>
        /// Tests each alive player against a radius of item size plus 1.5 times the player's size;
        /// a spark of size 14 and a player of size 10 give 29, so collection happens when the
        /// squared distance is under 841.
        /// </summary>
        public void CollideWithPlayers()
        {
            Vector2 dif = Vector2.Zero;

            float dist;
            float max_dist;            

            for (int i = 0; i < PlayerManager.MAX_PLAYERS; i++)
            {
                if (game.player_manager.player[i].alive)
                {
                    dif = game.player_manager.player[i].position - position;
                    dist = dif.LengthSquared();

                    max_dist = game.player_manager.player[i].size * 1.5f;

                    if (dist < (size + max_dist) * (size + max_dist))
                    {
                        switch (type)
                        {
                            case ItemType.SPARK:
                                game.player_manager.player[i].AddBoost(0.005f);
                                game.sparks++;
                                game.AddScoreSilent(game.SparkScore());
                                // Passing the player index makes Destroy play the pickup effects.
                                Destroy(i);
                                break;

                            case ItemType.SUPERSPARK:
                                game.player_manager.player[i].StartFire(position);
                                Destroy(i);
                                break;
                        }
                    }
                    else if (dist < (size + max_dist) * (size + max_dist) * 40f)
                    {
                        // Between the collect radius and about 6.3 times it (40 times the squared
                        // radius, about 183 units in the example above), a spark moves toward the
                        // player with accel growing by 0.5 each frame.
                        switch (type)
                        {
                            case ItemType.SPARK:
                                dif.Normalize();
                                accel += 0.5f;
                                position += dif * accel;
                                break;
                        }
                    }
                    else
                    {
                        // accel resets whenever a checked player is outside the attraction band,
                        // so the next approach starts slow again.
                        accel = 0f;
                    }
                }
            }
        }
        //End of Collision Methods

    }
}
