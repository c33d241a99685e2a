/*
 * Defines a value-type particle holding position, motion, fade, scale and rotation. Initialize
 * sets its fixed type, sprite effect and a random frame and leaves it dead; Create revives it with
 * fresh values; Update advances it one frame and clears alive once it fades out or shrinks below
 * zero. Because it is a struct, these methods change the stored particle only when called on it in
 * place, such as through an array element.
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
    public struct ParticleStruct
    {
        public Vector2 position;
        public Vector2 direction;
        public float speed;
        public float friction;
        public float decay;

        public Vector2 growth;
        public float alpha;
        public Color color;
        public Vector2 scale;

        public float rotation;
        public float rot_speed;

        public SpriteEffects sprite_fx;
        public int frame;

        public ParticleType type;
        
        public bool alive;

        public BrivoLor game;

        public void Initialize(ParticleType pt, BrivoLor g, SpriteEffects sfx)
        {
            game = g;
            alive = false;
            type = pt;
            sprite_fx = sfx;
            frame = game.RandomByteRange(0, 4);
        }

        public void Create(Vector2 pos, Vector2 dir, float spd, float dcy, float frc, float rot, float rot_spd,
            Vector2 scl, Vector2 grw, Color clr, float a)
        {
            position = pos;
            alpha = a;
            color = clr;
            
            decay = dcy;
            speed = spd;
            friction = frc;
            direction = dir;

            rotation = rot;
            rot_speed = rot_spd;

            scale.X = scl.X;
            scale.Y = scl.Y;
            growth.X = grw.X;
            growth.Y = grw.Y;
            alive = true;
        }

        public void Destroy()
        {
            alive = false;
        }

        //PARTICLE STRUCT METHODS

        public void Update()
        {
            if (decay != 0f)
            {
                alpha -= BrivoLor.FRAMETIME * decay;

                // Alpha at or above 1 leaves the colour's alpha byte unchanged, so a start value
                // over 1 holds full opacity before fading. Below 1 the byte follows an ease-out
                // cube: alpha 0.5 gives (1 - 0.125) * 255 ≈ 223.
                if (alpha < 1f)
                {
                    color.A = (byte)(Math.Min(255f, (1f - ((1f - alpha) * (1f - alpha) * (1f - alpha))) * 255f));

                    if (alpha < 0f)
                    {
                        Destroy();
                        return;
                    }
                }
            }

            // Friction grows with speed: speed 4 with friction 0.01 loses 0.05, leaving 3.95, and
            // the result never goes below zero.
            speed = Math.Max(speed - (friction + (friction * speed)), 0f);

            position.X = position.X + (direction.X * speed);
            position.Y = position.Y + (direction.Y * speed);

            scale.X = scale.X + growth.X;
            scale.Y = scale.Y + growth.Y;

            if (rot_speed != 0f)
            {
                rotation = (rotation + rot_speed) % (float)(2.0 * Math.PI);
            }
            // Negative growth shrinks the particle until either axis passes zero, which ends it.
            if (scale.X < 0 || scale.Y < 0)
            {
                Destroy();
            }
        }
       
    }
}
