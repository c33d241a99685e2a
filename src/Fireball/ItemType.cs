/*
 * Declares enums shared across the game and a parameterless delegate type. Most of the enums end
 * with a NUM_ member whose value equals the number of members before it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Fireball
{
    public delegate void AfterStopDelegate();
    public enum EnemyType
    {
        SWARM,
        SHELL,
        BOMB,
        HUNTER,
        NONE,
        /// <summary>
        /// Equals 5, because NONE is counted among the values before it.
        /// </summary>
        NUM_ENEMY_TYPES
    }
    public enum EntityType
    {
        NONE,
        PLAYER,
        ITEM,
        ENEMY,
        PROJECTILE,
        NUM_ENTITY_TYPES
    }

    /// <summary>
    /// Camera.Update frames the player only in GS_GAMEPLAY; in every other state it resets to zero
    /// translation and scale 1.
    /// </summary>
    public enum GameState
    {
        GS_START,
        GS_MAIN_MENU,
        GS_WAVES_SELECT,
        GS_CHALLENGE_SELECT,
        GS_DIFFICULTY_SELECT,
        GS_GAMEPLAY,
        GS_ENDING
    }

    public enum ItemType
    {
        EXIT,
        SUPERSPARK,
        SPARK,
        BLACKHOLE,
        NUM_ITEM_TYPES
    }
    public enum ParticleType
    {
        BG_CIRCLE,
        BG_CONE,
        COLD_STREAK,
        ICE_SPARK,
        HOT_STREAK,
        HOT_SPARK,
        PLAYER_SPARK,
        SPARKLE,
        SLASH,
        RING,
        NUM_PARTICLE_TYPES
    }
    public enum StringOffset
    {
        LEFT,
        CENTER,
        RIGHT,
        /// <summary>
        /// Its value is 3, one past RIGHT.
        /// </summary>
        NUM_STRING_OFFSTYPES
    }
}
