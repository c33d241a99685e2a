/*
 * Computes a screen translation and scale each frame that frame the player's center inside the
 * world bounds, and adds a random shake summed from up to ten concurrent shake entries. Update
 * runs CalculateShakes first so the shake vector is current when CalculateCenter adds it. It then
 * copies the results to scale_out and center_out. PlayShake writes entries into a ring of parallel
 * arrays. Each entry's strength follows a time/strength curve from camera_shake, scaled by its own
 * strength and by a per-type factor in ProcessShake. InitializeCamera has to run before gameplay
 * updates so the bounds, screen center and edge_buffer_scaled are set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Fireball {
    /// <summary>
    /// Each value before NUM_CAMERA_SHAKE_TYPES indexes a row of Camera.camera_shake by its integer
    /// value and selects a case in ProcessShake.
    /// </summary>
    public enum CameraShakeType
    {
        PLAYER_HIT,
        BIG_EXPLOSION,
        ENEMY_DIE,
        BOSS_DIE,
        TRAP,
        /// <summary>
        /// Counts the real types and has no curve row, so ProcessShake falls to its default case
        /// for it.
        /// </summary>
        NUM_CAMERA_SHAKE_TYPES
    }

    public class Camera
    {
        /// <summary>
        /// Size of the shake ring; once it is full, a new shake overwrites the slot written ten
        /// shakes earlier.
        /// </summary>
        public const int MAX_ACTIVE_SHAKES = 10;
        /// <summary>
        /// Next ring slot PlayShake writes, wrapping from 9 back to 0; restarting a shake with
        /// replace does not move it.
        /// </summary>
        public int next_shake; // buffer for active shakes

        /// <summary>
        /// Parallel arrays indexed by ring slot: the type, seconds elapsed, base strength and
        /// whether the slot is in use.
        /// </summary>
        public CameraShakeType[] shake_type;
        public float[] shake_time;
        public float[] shake_strength;
        public bool[] shake_active;

        public bool zoom_level; // which zoom level is set, default To macro mode

        /// <summary>
        /// Each row is a curve of (time, strength) points read in pairs, and a negative time ends
        /// it, after which strength is 0. Row order matches CameraShakeType; for example, the hit
        /// row falls from 0.5 at time 0 to 0 at time 0.3.
        /// </summary>
        public float[,] camera_shake = new float[,] {
            //t, strength
            { 
                0.0f, 0.5f,
                0.3f, 0.0f,                
                -1.0f, 0.0f,
                -1.0f, 0.0f,
                -1.0f
            }, // hit

            {
                0.0f, 1.0f,
                0.2f, 0.25f,                
                0.6f, 0.0f,
                -1.0f, 0.0f,
                -1.0f
            }, // big

            {
                0.0f, 0.8f,
                0.2f, 0.3f,                
                0.5f, 0.0f,
                -1.0f, 0.0f,
                -1.0f
            }, // death

            {
                0.0f, 1.0f,
                0.4f, 0.3f,                
                1.0f, 0.0f,
                -1.0f, 0.0f,
                -1.0f
            }, // boss

            {
                0.0f, 1.0f,
                0.6f, 0.0f,                
                -1.0f, 0.0f,
                -1.0f, 0.0f,
                -1.0f
            } // trap

        };

        /// <summary>
        /// Sum of all active shake offsets this frame in unscaled units, multiplied by the current
        /// scale wherever it is applied.
        /// </summary>
        public Vector2 shake;
        public Vector2 screen_center;
        /// <summary>
        /// Translation that brings the focus to screen_center, shake included; it is set to zero
        /// outside gameplay.
        /// </summary>
        public Vector2 center;
        public float scale;
        public float default_scale;
        public float zoom_scale;

        public Vector2 zoom_center;
        public float scale_out;
        public Vector2 center_out;

        public Vector2 focus; // the center of attention

        public Vector2 edge_buffer; // total space not allowed for camera on edges of world
        /// <summary>
        /// edge_buffer divided by the initial scale, stored so CalculateCenter can multiply it by
        /// whatever scale is current.
        /// </summary>
        public Vector2 edge_buffer_scaled;

        public Vector2 world_topleft;
        public Vector2 world_bottomright;

        public BrivoLor game;

        public float zoom_in;

        public float boss_scale = 1.0f;

        public Camera(BrivoLor g)
        {
            game = g;

            shake_type = new CameraShakeType[MAX_ACTIVE_SHAKES];
            shake_strength = new float[MAX_ACTIVE_SHAKES];
            shake_time = new float[MAX_ACTIVE_SHAKES];
            shake_active = new bool[MAX_ACTIVE_SHAKES];

            // The ring starts at slot 0, and every slot starts inactive because new bool arrays
            // default to false.
            next_shake = 0;
        }

        public void ZoomLevel(bool z)
        {
            zoom_level = z;
        }

        /// <summary>
        /// Sets the focus, world rectangle, screen center and base scale that CalculateCenter
        /// relies on. Example: an edge buffer of (200, 100) at scale 2 stores edge_buffer_scaled as
        /// (100, 50).
        /// </summary>
        public void InitializeCamera(Vector2 f, Vector2 eb, Vector2 w1, Vector2 w2, Vector2 sc, float s)
        {
            focus = f;
            edge_buffer = eb;

            world_topleft = w1;
            world_bottomright = w2;

            screen_center = sc;

            scale = s;
            default_scale = s;
            
            edge_buffer_scaled = eb / s;
        }

        /// <summary>
        /// Restores the scale given to InitializeCamera and resets boss_scale to 1.
        /// </summary>
        public void ResetScale()
        {
            scale = default_scale;
            boss_scale = 1.0f;
        }

        /// <summary>
        /// Shakes keep advancing even outside gameplay, where the view is fixed at zero translation
        /// and scale 1. The outputs are copied only after the state-specific step.
        /// </summary>
        public void Update() // calculate center of camera based on focus
        {
            CalculateShakes();

            if (game.game_state != GameState.GS_GAMEPLAY)
            {
                center = Vector2.Zero;
                scale = 1.0f;
            }
            else
            {
                CalculateScale();
                CalculateCenter();
            }

            scale_out = scale;
            center_out = center;
        }

        public void CalculateScale()
        {
        }

        public void CalculateCenter()
        {
            // Focus is refreshed from the player manager on every gameplay frame, and ScaledCenter
            // reuses this stored value.
            focus = game.player_manager.GetCenter();

            Vector2 player_center = focus * scale;

            // Each axis of the scaled focus goes through game.MapRange together with the scaled
            // world edges and the edges pulled inward by the scaled buffer.
            player_center.X = game.MapRange(world_bottomright.X * scale, world_topleft.X * scale, player_center.X, (world_bottomright.X - edge_buffer_scaled.X) * scale, (world_topleft.X + edge_buffer_scaled.X) * scale);
            player_center.Y = game.MapRange(world_bottomright.Y * scale, world_topleft.Y * scale, player_center.Y, (world_bottomright.Y - edge_buffer_scaled.Y) * scale, (world_topleft.Y + edge_buffer_scaled.Y) * scale);

            // Subtracting from screen_center turns the focus position into a translation: a mapped
            // focus of (1000, 500) with screen_center (640, 360) gives (-360, -140).
            player_center.X = screen_center.X - player_center.X;
            player_center.Y = screen_center.Y - player_center.Y;

            // Shake is multiplied by scale like the world, so its on-screen size follows the zoom.
            player_center += shake * scale;

            center = player_center;
        }

        /// <summary>
        /// Computes the same translation for scale times morph without changing any field, using
        /// the focus stored by the last CalculateCenter. Example: scale 1 and morph 0.5 evaluate
        /// the framing at scale 0.5.
        /// </summary>
        public Vector2 ScaledCenter(float morph)
        {
            float s = scale * morph;
            Vector2 player_center = focus * s;

            player_center.X = game.MapRange(world_bottomright.X * s, world_topleft.X * s, player_center.X, (world_bottomright.X - edge_buffer_scaled.X) * s, (world_topleft.X + edge_buffer_scaled.X) * s);
            player_center.Y = game.MapRange(world_bottomright.Y * s, world_topleft.Y * s, player_center.Y, (world_bottomright.Y - edge_buffer_scaled.Y) * s, (world_topleft.Y + edge_buffer_scaled.Y) * s);

            player_center = screen_center - player_center;
            player_center += shake * s;

            return player_center;
        }

        /// <summary>
        /// With replace true, an active shake of the same type restarts at time 0 with the new
        /// strength and takes no new slot. Otherwise, or when no such shake is active, the shake
        /// goes into slot next_shake and overwrites whatever was there.
        /// </summary>
        public void PlayShake(CameraShakeType cst, float s, bool replace)
        {
            if (replace == true)
            {
                for(int i = 0; i < MAX_ACTIVE_SHAKES; i ++)
                {
                    // The active test matters because unused slots also hold type PLAYER_HIT, the
                    // enum's default value.
                    if ( (cst == shake_type[i]) && (shake_active[i] == true) )
                    {
                        shake_time[i] = 0.0f;
                        shake_strength[i] = s;

                        return;
                    }
                }
            }

            shake_type[next_shake] = cst;
            shake_time[next_shake] = 0.0f;
            shake_strength[next_shake] = s;
            shake_active[next_shake] = true;

            next_shake++;

            if (next_shake >= MAX_ACTIVE_SHAKES)
                next_shake = 0;
        }

        // calculate shaking effects and keep track of active shakes
        public void CalculateShakes()
        {
            shake = Vector2.Zero;

            for(int i = 0; i < MAX_ACTIVE_SHAKES; i++)
            {
                if (shake_active[i] == true)
                {
                    int cst = (int)shake_type[i];
                    float time = shake_time[i];

                    // The curve value times the entry's own strength gives the magnitude handed to
                    // ProcessShake; past the end of the curve it is 0, so the entry adds nothing.
                    float current_strength = GetCameraShakeStrength(cst, time);
                    current_strength *= shake_strength[i];
                    shake += ProcessShake(shake_type[i], time, current_strength);

                    // Time advances by a fixed 1/60 per call rather than by measured frame time,
                    // so curve times match seconds only when this runs sixty times a second.
                    shake_time[i] += (1.0f/60.0f);
                }
            }
        }

        // use the array of points to move along the strength curve
        public float GetCameraShakeStrength(int st, float t)
        {
            bool found = false;

            // Walks the row in steps of 2. An exact time match returns its strength, the first
            // point later than t passes the previous point and this one to game.MapRange, and a
            // negative time ends the walk with 0. Example for the big row at t = 0.4: times 0.0
            // and 0.2 pass, 0.6 exceeds t, so MapRange gets times 0.2 and 0.6 with strengths 0.25
            // and 0. At t = 0.7 the walk reaches -1 and returns 0.
            int index = 0;
            while (found == false)
            {
                if (t == camera_shake[st, index])
                    return camera_shake[st, index + 1];

                if (t < camera_shake[st, index])
                    return game.MapRange(camera_shake[st, index - 2], camera_shake[st, index], t, camera_shake[st, index - 1], camera_shake[st, index + 1]);

                if ((camera_shake[st, index]) < 0.0f)
                    return 0.0f;

                index += 2;
            }

            return 0.0f;
        }

        /// <summary>
        /// Turns a magnitude into an offset. Four types scale game.RandomUnitVector by a per-type
        /// factor of 5, 12, 6 or 10. TRAP moves only along X, by a game.RandomRange value whose
        /// bounds are 5 and 10 times the magnitude.
        /// </summary>
        public Vector2 ProcessShake(CameraShakeType st, float time, float current_strength)
        {
            switch (st)
            {
                case CameraShakeType.PLAYER_HIT:
                    {
                        return game.RandomUnitVector() * current_strength * 5.0f;
                    }
                 
                case CameraShakeType.BIG_EXPLOSION:
                    {
                        return game.RandomUnitVector() * current_strength * 12.0f;
                    }
                case CameraShakeType.ENEMY_DIE:
                    {
                        return game.RandomUnitVector() * current_strength * 6.0f;
                    }
                case CameraShakeType.BOSS_DIE:
                    {
                        return game.RandomUnitVector() * current_strength * 10.0f;
                    }
                case CameraShakeType.TRAP:
                    {
                        return Vector2.UnitX * game.RandomRange(current_strength * 5.0f, current_strength * 10.0f);
                    }
                default:
                    {
                        // Any other value, including the count member, adds no shake.
                        return Vector2.Zero;
                    }
            }
        }
    }
}
