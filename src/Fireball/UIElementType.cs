/*
 * Declares two enumerations, one naming kinds of UI element and one naming UI layers, and each
 * ends with a count member whose implicit value equals the number of entries before it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fireball
{
    using UIControllerList = List<UIElement>;

    public enum UIElementType
    {
        BOOST_METER,
        LEVEL_PROGRESS,
        SCORE_TOTAL,
        COMBO_METER,
        COMBO_METER2,
        PAUSE_MENU,
        LEVEL_UP,
        BRIVOLORS,
        FIREBALL,
        MAIN_MENU,
        JUST_TEXT,
        JUST_TEXT_MINOR,
        WAVE_SELECT,
        CHALLENGE_SELECT,
        CREDIT,
        CREDIT_TITLE,
        HOW_TO_PLAY,
        DIFFICULTY_SELECT,

        DEATH,
        DEATH_SCORES,
        GAME_FINISHED,

        /// <summary>
        /// Implicitly 21, because the twenty-one types above are numbered from 0.
        /// </summary>
        NUM_UIELEMENT_TYPES,
    }

    public enum UILayerTypes
    {
        BACK,
        FRONT,
        PAUSE,
        /// <summary>
        /// Implicitly 3, the count of BACK, FRONT and PAUSE.
        /// </summary>
        NUM_LAYER_TYPES,
    }
}
