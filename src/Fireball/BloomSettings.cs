/*
 * Holds one named set of bloom post-processing parameters plus a static table of two presets.
 * Every value is set once in the constructor and kept in readonly fields, so a settings object
 * cannot change after it is built.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Fireball
{
    public class BloomSettings
    {
        public readonly string Name;
        public readonly float BloomThreshold;
        public readonly float BlurAmount;
        public readonly float BloomIntensity;
        public readonly float BaseIntensity;
        public readonly float BloomSaturation;
        public readonly float BaseSaturation;

        public BloomSettings(string name, float bloomThreshold, float blurAmount,
                             float bloomIntensity, float baseIntensity,
                             float bloomSaturation, float baseSaturation)
        {
            Name = name;
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }

        /// <summary>
        /// Presets are picked by array position: 0 is Sharp and 1 is Blurry. Each row passes its
        /// values in constructor order, as the column comment shows, and the integer literals
        /// become floats.
        /// </summary>
        public static BloomSettings[] PresetSettings = 
        {
            // Name, Thresh, Blur, Bloom, Base, BloomSat, BaseSat
            new BloomSettings("Sharp",    0.70f, 2, 2.5f, 1, 0.70f, 0.85f),
            new BloomSettings("Blurry",   0.35f, 2.5f, 1.85f, 0.98f, 0.6f, 0.75f)
        };
    }
}
