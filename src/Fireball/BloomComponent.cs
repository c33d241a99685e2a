/*
 * Runs a bloom post-process over whatever render target is bound when Draw is called. LoadContent
 * must run first, because it creates the sprite batch, the three effects and the targets. Draw
 * extracts the bright pixels into bloom_target1, blurs them horizontally into bloom_target2, then
 * blurs them vertically back into bloom_target1. It then combines that blur with the original
 * frame into result_target and copies the result back onto the frame. Every pass goes through
 * DrawPass, which stretches one texture over the whole of another target.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fireball
{
    // Post-processes, in place, the frame in the bound render target: extracts what is brighter than
    // BloomThreshold at half size, blurs it by BlurAmount, adds it to the frame and brightens the sum
    // toward white by brightness_overload (0..1).
    public class BloomComponent : DrawableGameComponent
    {
        public BloomSettings Settings = BloomSettings.PresetSettings[0];
        public float brightness_overload;

        SpriteBatch sprite_batch;
        Effect extract_effect, blur_effect, combine_effect;
        RenderTarget2D bloom_target1, bloom_target2, result_target;

        public BloomComponent(Game game)
            : base(game)
        {
        }

        protected override void LoadContent()
        {
            sprite_batch = new SpriteBatch(GraphicsDevice);

            extract_effect = Game.Content.Load<Effect>("BloomExtract");
            blur_effect = Game.Content.Load<Effect>("GaussianBlur");
            combine_effect = Game.Content.Load<Effect>("BloomCombine");

            int width = GraphicsDevice.PresentationParameters.BackBufferWidth;
            int height = GraphicsDevice.PresentationParameters.BackBufferHeight;

            // The bloom targets use integer division, so a 1280x720 back buffer gives two 640x360
            // targets. The blur passes then touch a quarter of the pixels, and the combine pass
            // scales the result back up through LinearClamp.
            bloom_target1 = new RenderTarget2D(GraphicsDevice, width / 2, height / 2);
            bloom_target2 = new RenderTarget2D(GraphicsDevice, width / 2, height / 2);
            // A separate full-size target is needed because the combine pass samples the frame as
            // BaseTexture and so cannot draw into it; the last pass copies result_target back over
            // the frame.
            result_target = new RenderTarget2D(GraphicsDevice, width, height);
        }

        public override void Draw(GameTime gameTime)
        {
            // Precondition: the caller has bound a RenderTarget2D in slot 0. That frame is read by
            // the extract and combine passes and overwritten by the final copy.
            RenderTarget2D frame = (RenderTarget2D)GraphicsDevice.GetRenderTargets()[0].RenderTarget;

            extract_effect.Parameters["BloomThreshold"].SetValue(Settings.BloomThreshold);
            DrawPass(frame, bloom_target1, extract_effect);

            blur_effect.Parameters["BlurAmount"].SetValue(Settings.BlurAmount);
            // Offset is one texel of the half-size target. A 640-wide target gives 1/640 along X,
            // so this blur pass samples horizontal neighbours.
            blur_effect.Parameters["Offset"].SetValue(new Vector2(1f / bloom_target1.Width, 0f));
            DrawPass(bloom_target1, bloom_target2, blur_effect);
            // The second pass blurs vertically from bloom_target2 back into bloom_target1, so the
            // finished blur sits in bloom_target1 for the combine pass.
            blur_effect.Parameters["Offset"].SetValue(new Vector2(0f, 1f / bloom_target1.Height));
            DrawPass(bloom_target2, bloom_target1, blur_effect);

            combine_effect.Parameters["BloomIntensity"].SetValue(Settings.BloomIntensity);
            combine_effect.Parameters["BaseIntensity"].SetValue(Settings.BaseIntensity);
            combine_effect.Parameters["BloomSaturation"].SetValue(Settings.BloomSaturation);
            combine_effect.Parameters["BaseSaturation"].SetValue(Settings.BaseSaturation);
            combine_effect.Parameters["BrightnessOverload"].SetValue(brightness_overload);
            combine_effect.Parameters["BaseTexture"].SetValue(frame);
            DrawPass(bloom_target1, result_target, combine_effect);

            // With a null effect, SpriteBatch uses its default shader, so this pass is a plain
            // copy; the frame stays bound as render target when Draw returns.
            DrawPass(result_target, frame, null);
        }

        private void DrawPass(Texture2D source, RenderTarget2D target, Effect effect)
        {
            GraphicsDevice.SetRenderTarget(target);
            // BlendState.Opaque replaces the target's old contents instead of blending with them.
            sprite_batch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.LinearClamp, null, null, effect);
            // The destination always covers the whole target whatever the source size, which is
            // how full size shrinks to half and half size grows back.
            sprite_batch.Draw(source, new Rectangle(0, 0, target.Width, target.Height), Color.White);
            sprite_batch.End();
        }
    }
}
