/*
 * Names the kinds of vibration feedback, with values running from 0 in declaration order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using EasyStorage;

namespace Fireball
{
    public enum VibrationType
    {
        MENU_SELECT,    MENU_PRESS,
        WEAPON_FIRE,    ENEMY_EXPLODE,
        BOSS_DIE,       BLAST_STRONG,
        PLAYER_DAMAGE,  PLAYER_DEATH,
        POWERUP_PICKUP,    PLAYER_SHIELD_DOWN,
        EXIT,

        /// <summary>
        /// Implicitly 11, the count of the vibration types above.
        /// </summary>
        NUM_VIBRATION_TYPES,
    };
}
