/*
 * Keeps a fixed-size pool of particles that share one ParticleType, and offers many spawn routines
 * for bursts, streaks, stars and background flashes. The constructor sizes the array, initializes
 * every slot and picks a texture index for the type. Each Create method draws random values from
 * the shared game object and works out a start position, direction, speed, scale, growth, colour
 * and alpha. It writes them into the slot at next_particle and moves that cursor on modulo the
 * capacity. Once the pool wraps, new particles overwrite the earliest-written slots whether or not
 * they are still alive. Update steps only alive slots, and DestroyAll clears them all and rewinds
 * the cursor.
 */
#region using
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
#endregion

namespace Fireball
{
    /// <summary>
    /// One instance serves a single ParticleType; every particle it spawns shares the texture_index
    /// chosen in the constructor, so effects needing different textures go through different
    /// managers.
    /// </summary>
    public class ParticleManager
    {
        /// <summary>
        /// Margin subtracted from half the arena height by the star streak spawners, so their lines
        /// never reach within this distance of the top or bottom edge.
        /// </summary>
        public const float STAR_BORDER = 120;
        /// <summary>
        /// Despite its constant-style name this is an ordinary field; the constructor overwrites
        /// the 2000 default with max_p, and every loop and the cursor wrap use it, so it must stay
        /// equal to particle.Length.
        /// </summary>
        public int MAX_PARTICLES = 2000;       

        /// <summary>
        /// Ring-buffer cursor naming the slot the next Create call writes; each spawner advances it
        /// once per particle and wraps it to 0 at MAX_PARTICLES.
        /// </summary>
        public int next_particle;
        /// <summary>
        /// Backing storage for the pool, allocated once in the constructor and never resized; slots
        /// are reused in place.
        /// </summary>
        public ParticleStruct[] particle;

        public static int[] max_pt = { 1500, 300, 1500, 1500, 1000, 200, 100, 100, 100, 100};
        /// <summary>
        /// Particle type passed to every slot's Initialize and used to choose texture_index.
        /// </summary>
        public ParticleType type;
        /// <summary>
        /// Index into TextureList picked by the switch in the constructor.
        /// </summary>
        public int texture_index;
        /// <summary>
        /// Shared game object supplying random numbers, angle/vector conversions and the arena
        /// bounds the star spawners read.
        /// </summary>
        public BrivoLor game;

        /// <summary>
        /// max_p must be positive: a zero-length array makes the first particle[next_particle]
        /// write throw, and a negative length makes the array allocation itself throw.
        /// </summary>
        public ParticleManager(ParticleType pt, BrivoLor g, int max_p)
        {
            type = pt;
            MAX_PARTICLES = max_p;
            // Allocated here and never again, so the capacity is fixed for the manager's lifetime.
            particle = new ParticleStruct[MAX_PARTICLES];
            game = g;
            // Even slots are initialized flipped horizontally and odd slots unflipped, so
            // consecutive spawns alternate their mirroring; e.g. slots 0, 2, 4 flipped, slots 1,
            // 3, 5 not.
            for (int i = 0; i < MAX_PARTICLES; i++)
                particle[i].Initialize(type, game, i % 2 == 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);

            // Several types share a texture (BG_CONE and COLD_STREAK both use FX_BEAM; HOT_STREAK
            // and PLAYER_SPARK both use HOT_STREAK); a type not listed keeps texture_index at 0.
            switch (type)
            {
                case ParticleType.BG_CIRCLE: texture_index = (int)TextureList.GRADIENT_CIRCLE; break;
                case ParticleType.BG_CONE: texture_index = (int)TextureList.FX_BEAM; break;
                case ParticleType.COLD_STREAK: texture_index = (int)TextureList.FX_BEAM; break;
                case ParticleType.ICE_SPARK: texture_index = (int)TextureList.ICE_SPARK; break;
                case ParticleType.HOT_STREAK: texture_index = (int)TextureList.HOT_STREAK; break;
                case ParticleType.HOT_SPARK: texture_index = (int)TextureList.HOT_SPARK; break;
                case ParticleType.PLAYER_SPARK: texture_index = (int)TextureList.HOT_STREAK; break;
                case ParticleType.SPARKLE: texture_index = (int)TextureList.FX_BURST; break;
                case ParticleType.SLASH: texture_index = (int)TextureList.FX_RING; break;
                case ParticleType.RING: texture_index = (int)TextureList.FX_RING2; break;
            }
        }

        #region Create Simple Explosions

        /// <summary>
        /// Spawns cnt particles at random points inside the box spanned by pos1 and pos2, each sent
        /// randomly left or right with friction 0.008, full alpha a and no spin.
        /// </summary>
        public void CreateParticlesHorizontalLine(Vector2 pos1, Vector2 pos2, int cnt, float spd_min, float spd_max,
           float sz_min, float sz_max, float dcy, float grw, Color clr, float a)
        {
            Vector2 pos = Vector2.Zero, dir = Vector2.Zero;
            for (int i = 0; i < cnt; i++)
            {
                pos.X = game.RandomRange(pos1.X, pos2.X);
                pos.Y = game.RandomRange(pos1.Y, pos2.Y);
                // RandomBool picks the side per particle, so roughly half travel along +X and half
                // along -X.
                dir = game.RandomBool() ? Vector2.UnitX : Vector2.UnitX * -1;
                // Size is derived from speed as (spd_max - sp) * sz_max + sz_min, so slower
                // particles are larger; e.g. spd_max 5, sz_max 0.2, sz_min 0.5 gives size 0.5 at
                // sp 5 and 0.9 at sp 3.
                float sp = game.RandomRange(spd_min, spd_max);
                particle[next_particle].Create(pos, dir,
                    sp, dcy, 0.008f, game.VectorToAngle(dir) + (float)Math.PI,
                    0,
                    Vector2.One * ((spd_max - sp) * sz_max + sz_min),
                    Vector2.One * grw,
                    clr,
                    a
                    );
                // Increment then wrap; with a capacity of 2000 the cursor goes 1999 to 2000 % 2000
                // = 0, reusing the first slot.
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }
        /// <summary>
        /// Spawns cnt particles in the pos1–pos2 box that all travel along -Y, with random spin
        /// angle, decay between dcy and 1.5 × dcy, and colour blended between clr1 and clr2.
        /// </summary>
        public void CreateParticlesVerticalLine(Vector2 pos1, Vector2 pos2, int cnt, float spd_min, float spd_max,
            float sz_min, float sz_max, float dcy, float grw, Color clr1, Color clr2, float a)
        {
            Vector2 pos = Vector2.Zero, dir = Vector2.Zero;
            for (int i = 0; i < cnt; i++)
            {
                pos.X = game.RandomRange(pos1.X, pos2.X);
                pos.Y = game.RandomRange(pos1.Y, pos2.Y);
                // -UnitY points up the screen under XNA's Y-down screen coordinates.
                dir = Vector2.UnitY * -1;
                float sp = game.RandomRange(spd_min, spd_max);
                particle[next_particle].Create(pos, dir,
                    sp, game.RandomRange(dcy, dcy * 1.5f), 0.0001f, game.RandomRange(0, BrivoLor.DEGREES_360), 0.002f,
                    Vector2.One * game.RandomRange(sz_min, sz_max),
                    Vector2.One * grw,
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    a
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }
        /// <summary>
        /// Spawns a radial burst from a single point; every particle gets full alpha, zero decay
        /// and friction 0.005, and its size follows the same slower-is-larger rule as the line
        /// spawners.
        /// </summary>
        public void CreateParticles(Vector2 pos, int cnt, 
            float spd_min, float spd_max, float sz_min, float sz_max, float grw, Color clr)
        {
            Vector2 dir;
            float sp;
            for (int i = 0; i < cnt; i++)
            {
                // RandomUnitVector gives the direction, and rotation is the angle of that
                // direction plus π, i.e. turned half a turn from its travel angle.
                dir = game.RandomUnitVector();
                sp = game.RandomRange(spd_min, spd_max);
                particle[next_particle].Create(pos, dir,
                    sp, 0f, 0.005f, game.VectorToAngle(dir) + (float)Math.PI,
                    0,
                    Vector2.One * ((spd_max - sp) * sz_max + sz_min),
                    Vector2.One * grw,
                    clr,
                    1f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        #endregion

        #region Streak and Explosion
        /// <summary>
        /// Radial burst whose particles start 2 × speed out from pos along their direction, e.g.
        /// speed 4 starts 8 units away, so faster particles begin farther out.
        /// </summary>
        public void CreateStreakExplosion2(Vector2 pos, int cnt, float spd_min, float spd_max,
           Color clr1, Color clr2, float grw1, float grw2, Vector2 scl)
        {
            Vector2 dir;
            float sp;
            for (int i = 0; i < cnt; i++)
            {
                dir = game.RandomUnitVector();
                sp = game.RandomRange(spd_min, spd_max);
                particle[next_particle].Create(pos + dir * (2 * sp), dir,
                    sp, 0f, 0.01f, game.VectorToAngle(dir) + (float)Math.PI, 0,
                    scl,
                    Vector2.UnitY * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    1f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }
        /// <summary>
        /// Each particle starts sz units behind pos relative to its direction and moves along that
        /// direction, so it travels back toward pos and past it.
        /// </summary>
        public void CreateStreakWell(Vector2 pos, int cnt, float sz, 
            float spd_min, float spd_max,
            Color clr1, Color clr2, float grw1, float grw2, Vector2 scl, float dcy, float alpha)
        {
            Vector2 dir;
            float sp;
            for (int i = 0; i < cnt; i++)
            {
                dir = game.RandomUnitVector();
                sp = game.RandomRange(spd_min, spd_max);
                // pos - dir * sz: with dir (1, 0) and sz 50 the particle starts 50 units to the
                // left of pos and moves right.
                particle[next_particle].Create(pos - dir * sz, dir,
                    sp, dcy, 0.01f, game.VectorToAngle(dir) + (float)Math.PI, 
                    0,
                    scl,
                    Vector2.UnitY * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    alpha
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }
        #endregion

        #region BG Streaks

        /// <summary>
        /// All cnt particles share one direction derived from rot and are scattered in a rectangle
        /// of half-width x_r and half-height y_r around pos.
        /// </summary>
        public void CreateDirectionalStreaks(Vector2 pos, float x_r, float y_r, int cnt,float rot, 
            float spd_min, float spd_max,
            Color clr1, Color clr2, float grw1, float grw2, float sx, float sy1, float sy2)
        {
            Vector2 dir, p, stretch;
            for (int i = 0; i < cnt; i++)
            {
                dir = game.AngleToVector(rot);
                // Offsets are drawn independently per axis, giving an axis-aligned rectangle
                // rather than a rotated one.
                p = Vector2.UnitX * game.RandomRange(-x_r, x_r) + Vector2.UnitY * game.RandomRange(-y_r, y_r);
                // Width is the fixed sx, length along Y is random between sy1 and sy2.
                stretch = Vector2.UnitX * sx + Vector2.UnitY * game.RandomRange(sy1, sy2);
                float spd = game.RandomRange(spd_min, spd_max);

                particle[next_particle].Create(pos + p, dir,
                    spd, 0f, 0.001f * spd + 0.002f, rot, 0,
                    stretch,
                    Vector2.UnitY * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    1f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        /// <summary>
        /// Fills the arena with horizontal streaks moving along +X, drawn with alpha 2 and no
        /// growth, friction or spin, rotated π/2.
        /// </summary>
        public void CreateStarStreaksRight(int cnt,
            float spd_min, float spd_max,
            Color clr1, Color clr2, float dcy1, float dcy2, float sx, float sy1, float sy2)
        {
            Vector2 dir, p, stretch;
            float spd, rand_r;
            Color c;
            for (int i = 0; i < cnt; i++)
            {
                dir = Vector2.UnitX;

                spd = game.RandomRange(spd_min, spd_max);
                // One draw r sets both colour and vertical placement, so colour and distance from
                // the centre line are linked.
                rand_r = game.RandomRange(0f, 1f);
                c = Color.Lerp(clr1, clr2, rand_r);
                // Squaring 1 - r crowds the values toward 0, e.g. r 0.5 gives 0.25, so most
                // streaks sit near the centre line.
                rand_r = (1f - rand_r) * (1f - rand_r);
                // A random sign places the streak above or below ARENA_CENTER.Y. r = 0 (colour
                // clr1) lands at the full half-height minus STAR_BORDER, and r = 1 (colour clr2)
                // lands on the centre line.
                rand_r = BrivoLor.ARENA_CENTER.Y + (game.RandomBool() ? rand_r : -rand_r) * (game.arena_height / 2f - STAR_BORDER);

                // The X range is pulled left in proportion to speed; spd 2 draws between
                // arena_left - 80 and arena_right - 20, so faster streaks may start off the left
                // edge.
                p = Vector2.UnitX * game.RandomRange(game.arena_left - 40f * spd, game.arena_right - 10f * spd)
                    + Vector2.UnitY * rand_r;
                stretch = Vector2.UnitX * sx + Vector2.UnitY * game.RandomRange(sy1, sy2);

                particle[next_particle].Create(p, dir,
                    spd, game.RandomRange(dcy1, dcy2), 0f, (float)Math.PI / 2, 0,
                    stretch,
                    Vector2.Zero,
                    c,
                    2f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }
        /// <summary>
        /// Same vertical and colour layout as CreateStarStreaksRight, but these streaks have
        /// speed-dependent friction and grow in length.
        /// </summary>
        public void CreateStarStreaksRight2(int cnt,
            float spd_min, float spd_max,
            Color clr1, Color clr2, float dcy1, float dcy2, float grw, float sx, float sy1, float sy2)
        {
            Vector2 dir, p, stretch;
            float spd, rand_r;
            Color c;
            for (int i = 0; i < cnt; i++)
            {
                dir = Vector2.UnitX;

                spd = game.RandomRange(spd_min, spd_max);
                rand_r = game.RandomRange(0f, 1f);
                c = Color.Lerp(clr1, clr2, rand_r);
                rand_r = (1f - rand_r) * (1f - rand_r);
                rand_r = BrivoLor.ARENA_CENTER.Y + (game.RandomBool() ? rand_r : -rand_r) * (game.arena_height / 2f - STAR_BORDER);

                // X range from arena_left - 20 × speed up to arena_right; only the left bound
                // depends on speed here.
                p = Vector2.UnitX * game.RandomRange(game.arena_left - 20f * spd, game.arena_right)
                    + Vector2.UnitY * rand_r;
                stretch = Vector2.UnitX * sx + Vector2.UnitY * game.RandomRange(sy1, sy2);

                particle[next_particle].Create(p, dir,
                    spd, game.RandomRange(dcy1, dcy2), 0.001f + 0.001f * spd, (float)Math.PI / 2, 0,
                    stretch,
                    Vector2.UnitY * grw * stretch.Y,
                    c,
                    2f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }
        /// <summary>
        /// Scatters cnt motionless stars uniformly over the arena rectangle; each starts at zero
        /// scale and relies on grw to become visible, drawn with alpha 2.
        /// </summary>
        public void CreateBGStars(int cnt,
            Color clr1, Color clr2, float dcy1, float dcy2, float grw)
        {
            Vector2 dir = Vector2.Zero, p;
            Color c;
            for (int i = 0; i < cnt; i++)
            {                
                c = Color.Lerp(clr1, clr2, game.RandomRange(0f, 1f));
                // Position is uniform over the arena bounds read from game at call time.
                p = Vector2.UnitX * game.RandomRange(game.arena_left, game.arena_right)
                    + Vector2.UnitY * game.RandomRange(game.arena_top, game.arena_bottom);
                particle[next_particle].Create(p, dir,
                    0, game.RandomRange(dcy1, dcy2), 0, 0,0,
                    Vector2.Zero,
                    Vector2.One * grw,
                    c,
                    2f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }
        #endregion
        
        #region Gradient Locks

        /// <summary>
        /// Spawns gradient streaks in a rectangle around pos that all keep rotation rot but move
        /// sideways, each picking one of the two directions perpendicular to rot at random.
        /// </summary>
        public void CreateSpreadGradient(Vector2 pos, float x_r, float y_r, int cnt, float rot, float spd_min, float spd_max,
            Color clr1, Color clr2, float grw1, float grw2, float sx, float sy1, float sy2)
        {
            Vector2 dir, p, stretch;
            float spd;
            for (int i = 0; i < cnt; i++)
            {
                spd = game.RandomRange(spd_min, spd_max);
                // Rotating rot by ±π/2 gives the two perpendicular directions; RandomBool chooses
                // per particle, so the sides are only roughly balanced.
                if (game.RandomBool())
                    dir = game.AngleToVector(rot + (float)Math.PI / 2);
                else
                    dir = game.AngleToVector(rot - (float)Math.PI / 2);
                p = Vector2.UnitX * game.RandomRange(-x_r, x_r) + Vector2.UnitY * game.RandomRange(-y_r, y_r);
                stretch = Vector2.UnitX * sx + Vector2.UnitY * game.RandomRange(sy1, sy2);
                particle[next_particle].Create(pos + p, dir,
                    spd, 0f, 0.002f * spd + 0.005f, rot, 0,
                    stretch,
                    Vector2.UnitY * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    1f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        /// <summary>
        /// Like CreateSpreadGradient, but each particle starts dist units out along its own
        /// perpendicular direction and the sides alternate by index instead of at random.
        /// </summary>
        public void CreateSplitGradient(Vector2 pos, float dist, int cnt, float rot, float spd_min, float spd_max,
            Color clr1, Color clr2, float grw1, float grw2, float sx, float sy1, float sy2)
        {
            Vector2 dir;
            Vector2 p, stretch;
            float spd;
            for (int i = 0; i < cnt; i++)
            {
                spd = game.RandomRange(spd_min, spd_max);
                // Even indices go to rot + π/2 and odd ones to rot - π/2, so cnt 5 gives three on
                // one side and two on the other.
                if (i % 2 == 0)
                    dir = game.AngleToVector(rot + (float)Math.PI / 2);
                else
                    dir = game.AngleToVector(rot - (float)Math.PI / 2);
                // Offset is along the travel direction, so the two halves start dist apart from
                // the centre and move further apart.
                p = dir * dist;
                stretch = Vector2.UnitX * sx + Vector2.UnitY * game.RandomRange(sy1, sy2);
                particle[next_particle].Create(pos + p, dir,
                    spd, 0f, 0.002f * spd + 0.005f, rot, 0,
                    stretch,
                    Vector2.UnitY * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    1f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }
        /// <summary>
        /// Same as CreateSplitGradient except the side is chosen at random per particle and the
        /// offset distance is xy.
        /// </summary>
        public void CreateDiamondGradient(Vector2 pos, float xy, int cnt, float rot, float spd_min, float spd_max,
            Color clr1, Color clr2, float grw1, float grw2, float sx, float sy1, float sy2)
        {
            Vector2 dir;
            Vector2 p, stretch;
            float spd;
            for (int i = 0; i < cnt; i++)
            {
                spd = game.RandomRange(spd_min, spd_max);
                if (game.RandomBool())
                    dir = game.AngleToVector(rot + (float)Math.PI / 2);
                else
                    dir = game.AngleToVector(rot - (float)Math.PI / 2);
                // With random sides, a small cnt can put every particle on one side.
                p = dir * xy;
                stretch = Vector2.UnitX * sx + Vector2.UnitY * game.RandomRange(sy1, sy2);
                particle[next_particle].Create(pos + p, dir,
                    spd, 0f, 0.002f * spd + 0.005f, rot, 0,
                    stretch,
                    Vector2.UnitY * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    1f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        #endregion

        #region Line Shockwave
        /// <summary>
        /// Radial burst of stretched shards that start sz + speed out from pos, spin at random
        /// rates and are oriented a quarter turn from their travel angle.
        /// </summary>
        public void CreateGradientDebris(Vector2 pos, int cnt, float spd_min, float spd_max, 
            Color clr1, Color clr2, float grw1, float grw2, float x, float y1, float y2,  
            float rot_spd1, float rot_spd2, float sz)
        {
            Vector2 dir, p;
            float spd;
            for (int i = 0; i < cnt; i++)
            {
                dir = game.RandomUnitVector();
                spd = game.RandomRange(spd_min, spd_max);
                // Shard shape: fixed width x and random length between y1 and y2; growth is along
                // Y only.
                p = Vector2.UnitX * x + Vector2.UnitY * game.RandomRange(y1, y2);
                // Start distance adds speed to sz, e.g. sz 20 and spd 5 start 25 units out.
                particle[next_particle].Create(pos + dir * (sz + spd), dir,
                    spd, 0f, 0.005f, game.VectorToAngle(dir) + (float)Math.PI / 2,
                    game.RandomRange(rot_spd1, rot_spd2),
                    p,
                    Vector2.UnitY * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    1f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }
        #endregion
        
        #region Dot Explosions

        /// <summary>
        /// Radial burst of unrotated dots with random decay, size and colour, fixed friction 0.005
        /// and uniform growth grw.
        /// </summary>
        public void CreateDotExplosion2(Vector2 pos, int cnt, float spd_min, float spd_max,
            Color clr1, Color clr2, float sz1, float sz2, float grw, float dcy1, float dcy2, float alpha)
        {
            Vector2 dir;
            float sp;
            for (int i = 0; i < cnt; i++)
            {
                dir = game.RandomUnitVector();
                sp = game.RandomRange(spd_min, spd_max);
                particle[next_particle].Create(pos, dir,
                    sp, game.RandomRange(dcy1, dcy2), 0.005f, 0, 0,
                    Vector2.One * game.RandomRange(sz1, sz2),
                    Vector2.One * grw,
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    alpha
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        /// <summary>
        /// Same as CreateDotExplosion2 but each dot starts dist units out from pos along its own
        /// direction, forming a ring that expands outward.
        /// </summary>
        public void CreateDotExplosionOffset(Vector2 pos, int cnt, float spd_min, float spd_max,
            Color clr1, Color clr2, float sz1, float sz2, float grw, float dcy1, float dcy2, float alpha, float dist)
        {
            Vector2 dir;
            float sp;
            Vector2 p;
            for (int i = 0; i < cnt; i++)
            {
                dir = game.RandomUnitVector();
                p = dir * dist;
                sp = game.RandomRange(spd_min, spd_max);
                particle[next_particle].Create(pos + p, dir,
                    sp, game.RandomRange(dcy1, dcy2), 0.005f, 0, 0,
                    Vector2.One * game.RandomRange(sz1, sz2),
                    Vector2.One * grw,
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    alpha
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        /// <summary>
        /// Spawns one stationary particle at pos with caller-given rotation and spin, random size
        /// and decay, and no growth.
        /// </summary>
        public void CreateBGExplosionRot(Vector2 pos, Color clr1, Color clr2, float rot, float rot_spd,
            float sz1, float sz2, float dcy1, float dcy2, float alpha)
        {
            particle[next_particle].Create(pos, Vector2.Zero,
                0, game.RandomRange(dcy1, dcy2), 0, rot, rot_spd,
                Vector2.One * game.RandomRange(sz1, sz2),
                Vector2.Zero,
                Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                alpha
                );
            next_particle = ++next_particle % MAX_PARTICLES;
        }
        /// <summary>
        /// Same as CreateBGExplosionRot with rotation and spin fixed at 0.
        /// </summary>
        public void CreateBGExplosion(Vector2 pos, Color clr1, Color clr2,
            float sz1, float sz2, float dcy1, float dcy2, float alpha)
        {
            particle[next_particle].Create(pos, Vector2.Zero,
                0, game.RandomRange(dcy1, dcy2), 0, 0, 0,
                Vector2.One * game.RandomRange(sz1, sz2),
                Vector2.Zero,
                Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                alpha
                );
            next_particle = ++next_particle % MAX_PARTICLES;
        }
        #endregion

        #region Hot/Cold Streaks

        /// <summary>
        /// Spawns one streak moving along dir at random speed, with no friction and no spin, scaled
        /// 1.4× taller than wide.
        /// </summary>
        public void CreateHotStreak(Vector2 pos, Vector2 dir, float rot, float spd1, float spd2,
            Color clr, float sz1, float sz2, float grw1, float grw2, float dcy1, float dcy2, float alpha)
        {
            // Size 2 becomes scale (2, 2.8) after the Y stretch below.
            Vector2 scl = Vector2.One * game.RandomRange(sz1, sz2);
            scl.Y = scl.Y * 1.4f;
            particle[next_particle].Create(pos, dir,
                game.RandomRange(spd1, spd2), game.RandomRange(dcy1, dcy2), 0f, rot, 0,
                scl,
                Vector2.One * game.RandomRange(grw1, grw2),
                clr,
                alpha
                );
            next_particle = ++next_particle % MAX_PARTICLES;
        }

        /// <summary>
        /// Stationary version of CreateHotStreak: zero direction and speed, same 1.4× Y stretch,
        /// random growth and decay.
        /// </summary>
        public void CreateHotStreak2(Vector2 pos, float rot,
            Color clr, float sz1, float sz2, float grw1, float grw2, float dcy1, float dcy2, float alpha)
        {
            Vector2 scl = Vector2.One * game.RandomRange(sz1, sz2);
            scl.Y = scl.Y * 1.4f;
            particle[next_particle].Create(pos, Vector2.Zero,
                0, game.RandomRange(dcy1, dcy2), 0f, rot, 0,
                scl,
                Vector2.One * game.RandomRange(grw1, grw2),
                clr,
                alpha
                );
            next_particle = ++next_particle % MAX_PARTICLES;
        }
        #endregion

        /// <summary>
        /// Spawns cnt motionless particles at pos, each with random start angle, the same size sz,
        /// and random growth, decay and colour.
        /// </summary>
        public void CreateSimpleExplosion(Vector2 pos, int cnt, Color clr1, Color clr2, float sz, float grw1, float grw2,
            float dcy1, float dcy2, float alpha)
        {
            for (int i = 0; i < cnt; i++)
            {
                particle[next_particle].Create(pos, Vector2.Zero,
                    0, game.RandomRange(dcy1, dcy2), 0, game.RandomRange(0, BrivoLor.DEGREES_360), 0,
                    Vector2.One * sz,
                    Vector2.One * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    alpha
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        /// <summary>
        /// Motionless burst like CreateSimpleExplosion, but size is random and each particle spins
        /// at a speed drawn between rot1 and rot2 while all share the same growth grw.
        /// </summary>
        public void CreateSimpleExplosionRot(Vector2 pos, int cnt, Color clr1, Color clr2, float sz1, float sz2, float grw,
            float dcy1, float dcy2, float alpha, float rot1, float rot2)
        {
            for (int i = 0; i < cnt; i++)
            {
                particle[next_particle].Create(pos, Vector2.Zero,
                    0, game.RandomRange(dcy1, dcy2), 0, game.RandomRange(0, BrivoLor.DEGREES_360),
                    game.RandomRange(rot1, rot2),
                    Vector2.One * game.RandomRange(sz1, sz2),
                    Vector2.One * grw,
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    alpha
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        /// <summary>
        /// Moving radial burst with random angle and a small random spin between -0.03 and 0.03,
        /// and no friction.
        /// </summary>
        public void CreateSimpleExplosion3(Vector2 pos, int cnt, Color clr1, Color clr2, float spd1, float spd2, float sz1, float sz2, float grw1,
            float grw2, float dcy1, float dcy2, float alpha)
        {
            Vector2 dir;
            float spd;
            for (int i = 0; i < cnt; i++)
            {
                dir = game.RandomUnitVector();
                spd = game.RandomRange(spd1, spd2);
                particle[next_particle].Create(pos, dir,
                    spd, game.RandomRange(dcy1, dcy2), 0, game.RandomRange(0, BrivoLor.DEGREES_360), 
                    game.RandomRange(-0.03f, 0.03f),
                    Vector2.One * game.RandomRange(sz1, sz2),
                    Vector2.One * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    alpha
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        /// <summary>
        /// Radial burst whose velocities are shifted by mom, so the cloud drifts with a moving
        /// source; the combined velocity is split back into a unit direction and a speed.
        /// </summary>
        public void CreateExplosionMomentum(Vector2 pos, Vector2 mom, int cnt, Color clr1, Color clr2, 
            float spd1, float spd2, float sz1, float sz2, float grw1, float grw2, float dcy, float alpha)
        {
            Vector2 dir; float spd;
            for (int i = 0; i < cnt; i++)
            {
                spd = game.RandomRange(spd1, spd2);
                dir = game.RandomUnitVector();
                // Velocity is dir × spd + mom; e.g. dir (0, 1), spd 3 and mom (4, 0) give (4, 3).
                dir.X = dir.X * spd + mom.X;
                dir.Y = dir.Y * spd + mom.Y;
                // Continuing the example, the length 5 becomes the speed and dividing gives
                // direction (0.8, 0.6).
                spd = dir.Length();
                // The divisor is clamped at 0.1, so a near-zero combined velocity avoids dividing
                // by zero; below that length dir is not unit length, but speed is also tiny.
                dir = dir / Math.Max(0.1f, spd);
                particle[next_particle].Create(pos, dir,
                    spd, dcy, game.RandomRange(0.01f, 0.03f), 0, 0,
                    Vector2.One * game.RandomRange(sz1, sz2),
                    Vector2.One * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    alpha
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }
        /// <summary>
        /// Same as CreateSimpleExplosion3 but each particle starts dist units out along its own
        /// direction.
        /// </summary>
        public void CreateSimpleExplosionOffset(Vector2 pos, int cnt, Color clr1, Color clr2, float spd1, float spd2, float sz1, float sz2, float grw1,
            float grw2, float dcy1, float dcy2, float alpha, float dist)
        {
            Vector2 dir; float spd;
            Vector2 p;
            for (int i = 0; i < cnt; i++)
            {
                dir = game.RandomUnitVector();
                p = dir * dist;
                spd = game.RandomRange(spd1, spd2);
                particle[next_particle].Create(pos + p, dir,
                    spd, game.RandomRange(dcy1, dcy2), 0, game.RandomRange(0, BrivoLor.DEGREES_360),
                    game.RandomRange(-0.03f, 0.03f),
                    Vector2.One * game.RandomRange(sz1, sz2),
                    Vector2.One * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    alpha
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        /// <summary>
        /// Moving radial burst with no growth and no spin; size is fixed at the random starting
        /// scale.
        /// </summary>
        public void CreateSimpleExplosion2(Vector2 pos, int cnt, Color clr1, Color clr2, float spd1, float spd2, float sz1, float sz2,
            float dcy1, float dcy2, float alpha)
        {
            Vector2 dir;
            float spd;
            for (int i = 0; i < cnt; i++)
            {
                dir = game.RandomUnitVector();
                spd = game.RandomRange(spd1, spd2);
                particle[next_particle].Create(pos, dir,
                    spd, game.RandomRange(dcy1, dcy2), 0.005f, 0, 0,
                    Vector2.One * game.RandomRange(sz1, sz2),
                    Vector2.Zero,
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    alpha
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        /// <summary>
        /// Radial burst starting on a ring of radius dist, with random facing unrelated to travel
        /// direction and spin proportional to speed.
        /// </summary>
        public void CreateShardExplosion(Vector2 pos, int cnt, Color clr1, Color clr2,
            float spd1, float spd2, float sz1, float sz2, float grw1, float grw2, float dist)
        {
            Vector2 dir;
            float spd;
            Vector2 p;
            float dir_a;
            for (int i = 0; i < cnt; i++)
            {
                dir = game.RandomUnitVector();
                p = dir * dist;
                dir_a = game.RandomRange(0, BrivoLor.DEGREES_360);
                spd = game.RandomRange(spd1, spd2);
                particle[next_particle].Create(pos + p, dir,
                    spd, 0f, 0.007f, dir_a, spd * 0.01f,
                    Vector2.One * game.RandomRange(sz1, sz2),
                    Vector2.One * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    1f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        /// <summary>
        /// Radial burst starting on a ring of radius dist whose rotation is the same angle dir_a
        /// that produced its direction, so its facing follows its travel angle.
        /// </summary>
        public void CreateStreakExplosion(Vector2 pos, int cnt, Color clr1, Color clr2,
           float spd1, float spd2, float sz1, float sz2, float grw1, float grw2, float dist)
        {
            Vector2 dir;
            float spd;
            Vector2 p;
            float dir_a;
            for (int i = 0; i < cnt; i++)
            {
                // Drawing the angle first and converting it lets the same value feed both
                // direction and rotation, unlike the spawners that draw a vector and add π to its
                // angle.
                dir_a = game.RandomRange(0, BrivoLor.DEGREES_360);
                dir = game.AngleToVector(dir_a);
                p = dir * dist;
                spd = game.RandomRange(spd1, spd2);
                particle[next_particle].Create(pos + p, dir,
                    spd, 0f, 0.006f, dir_a, 0,
                    Vector2.One * game.RandomRange(sz1, sz2),
                    Vector2.One * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    1f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        /// <summary>
        /// Radial burst at unit scale with random growth, zero decay and friction 0.005.
        /// </summary>
        public void CreateDotExplosion(Vector2 pos, int cnt, float spd_min, float spd_max,
            Color clr1, Color clr2, float grw1, float grw2)
        {
            Vector2 dir;
            float sp;
            for (int i = 0; i < cnt; i++)
            {
                dir = game.RandomUnitVector();
                sp = game.RandomRange(spd_min, spd_max);
                particle[next_particle].Create(pos, dir,
                    sp, 0f, 0.005f, 0, 0,
                    Vector2.One,
                    Vector2.One * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    1f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        /// <summary>
        /// Radial burst whose particles all share a fixed π/4 rotation and scale scl.
        /// </summary>
        public void CreateSparkExplosion(Vector2 pos, int cnt, float spd_min, float spd_max, float scl,
            Color clr1, Color clr2, float grw1, float grw2)
        {
            Vector2 dir;
            float sp;
            for (int i = 0; i < cnt; i++)
            {
                dir = game.RandomUnitVector();
                sp = game.RandomRange(spd_min, spd_max);
                particle[next_particle].Create(pos, dir,
                    sp, 0f, 0.005f, (float)Math.PI / 4, 0,
                    Vector2.One * scl,
                    Vector2.One * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    1f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        /// <summary>
        /// The loop runs exactly once, so this spawns a single stationary flare that grows only
        /// along X.
        /// </summary>
        public void CreateFlareExplosion(Vector2 pos, Color clr1, Color clr2,
            float grw1, float grw2, Vector2 scl, float dcy)
        {
            for(int i=0; i<1; i++)
            {
                particle[next_particle].Create(pos, Vector2.Zero,
                    0, dcy, 0, 0, 0,
                    scl,
                    Vector2.UnitX * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    1f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }
        /// <summary>
        /// Single stationary particle with uniform random growth and caller-given scale, decay and
        /// alpha; the loop runs once.
        /// </summary>
        public void CreateDiamond(Vector2 pos, Color clr1, Color clr2,
            float grw1, float grw2, Vector2 scl, float dcy, float alpha)
        {
            for (int i = 0; i < 1; i++)
            {
                particle[next_particle].Create(pos, Vector2.Zero,
                    0, dcy, 0, 0, 0,
                    scl,
                    Vector2.One * game.RandomRange(grw1, grw2),
                    Color.Lerp(clr1, clr2, game.RandomRange(0, 1)),
                    alpha
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }
        /// <summary>
        /// Radial burst where the caller supplies the stretch shape, growth vector, decay and
        /// friction; the stretch is multiplied by the slower-is-larger size factor.
        /// </summary>
        public void CreateParticles(Vector2 pos, int cnt, float spd_min, float spd_max,
            float sz_min, float sz_max, Vector2 stretch, Vector2 grw, float dcy, float frc, Color clr_1, Color clr_2)
        {
            Vector2 dir;
            float sp;
            for (int i = 0; i < cnt; i++)
            {
                dir = game.RandomUnitVector();
                sp = game.RandomRange(spd_min, spd_max);
                particle[next_particle].Create(pos, dir,
                    sp, dcy, frc, game.VectorToAngle(dir) + (float)Math.PI, 0,
                    stretch * ((spd_max - sp) * sz_max + sz_min),
                    grw,
                    Color.Lerp(clr_1, clr_2, game.RandomRange(0, 1)),
                    1f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }
        /// <summary>
        /// Radial burst using the slower-is-larger size rule, fixed friction 0.018 and random
        /// colour between clr_1 and clr_2.
        /// </summary>
        public void CreateParticles(Vector2 pos, int cnt, float spd_min, float spd_max,
            float sz_min, float sz_max, float dcy, float grw, Color clr_1, Color clr_2)
        {
            Vector2 dir;
            float sp;
            for (int i = 0; i < cnt; i++)
            {
                dir = game.RandomUnitVector();
                sp = game.RandomRange(spd_min, spd_max);
                particle[next_particle].Create(pos, dir,
                    sp, dcy, 0.018f, game.VectorToAngle(dir) + (float)Math.PI, 0,
                    Vector2.One * ((spd_max - sp) * sz_max + sz_min),
                    Vector2.One * grw,
                    Color.Lerp(clr_1, clr_2, game.RandomRange(0, 1)),
                    1f
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }
        /// <summary>
        /// Stationary burst where size, growth, decay and alpha are each drawn from their own
        /// caller-given range.
        /// </summary>
        public void CreateParticles(Vector2 pos, int cnt, float sz_min, float sz_max,
            float gw_min, float gw_max, float dcy_min, float dcy_max, Color clr_1, Color clr_2, float a_min, float a_max)
        {
            for (int i = 0; i < cnt; i++)
            {
                particle[next_particle].Create(pos, Vector2.Zero,
                    0, game.RandomRange(dcy_min, dcy_max), 0, 0, 0,
                    Vector2.One * game.RandomRange(sz_min, sz_max),
                    Vector2.One * game.RandomRange(gw_min, gw_max),
                    Color.Lerp(clr_1, clr_2, game.RandomRange(0, 1)),
                    game.RandomRange(a_min, a_max)
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }
        /// <summary>
        /// Spawns cnt particles that are all identical, with every argument passed straight
        /// through, so they overlap exactly.
        /// </summary>
        public void CreateParticles(Vector2 pos, int cnt, Vector2 dir, float spd, 
            float dcy, float frc, float rot, float rot_spd, Vector2 scl, Vector2 grw, Color clr, float a)
        {
            for (int i = 0; i < cnt; i++)
            {
                particle[next_particle].Create(pos, dir,
                    spd, dcy, frc, rot, rot_spd,
                    scl,
                    grw,
                    clr,
                    a
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        /// <summary>
        /// Pass-through like the previous overload, but each particle gets its own random colour
        /// between clr_1 and clr_2.
        /// </summary>
        public void CreateParticles(Vector2 pos, int cnt, Vector2 dir, float spd,
            float dcy, float frc, float rot, float rot_spd, Vector2 scl, Vector2 grw, 
            Color clr_1, Color clr_2, float a)
        {
            for (int i = 0; i < cnt; i++)
            {
                particle[next_particle].Create(pos, dir,
                    spd, dcy, frc, rot, rot_spd,
                    scl,
                    grw,
                    Color.Lerp(clr_1, clr_2, game.RandomRange(0, 1)),
                    a
                    );
                next_particle = ++next_particle % MAX_PARTICLES;
            }
        }

        /// <summary>
        /// Called once per frame; it visits every slot up to MAX_PARTICLES, so the cost scales with
        /// capacity rather than with the live count.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < MAX_PARTICLES; i++)
                if (particle[i].alive) particle[i].Update();
        }

        /// <summary>
        /// Marks every slot dead and rewinds the cursor, so the next spawn writes slot 0.
        /// </summary>
        public void DestroyAll()
        {
            for (int i = 0; i < MAX_PARTICLES; i++)
                particle[i].alive = false;
            next_particle = 0;
        }
    }
}
