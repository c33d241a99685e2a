/*
 * Renders test images through the game's bloom component and full gameplay frames, then reads the
 * pixels back from the render targets to check brightness. Bloom draws three 4x4 squares at
 * different grey levels, applies a preset and returns the frame, and the tests compare pixels
 * beside and inside each square. Pixel i of a 1280-wide frame is at row i / 1280, column i % 1280.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Fireball.Tests
{
    public class ContentTests
    {
        // Draws 4x4 squares (bloom runs at half size) on black into a 1280x720 frame, blooms it in place.
        static Color[] Bloom(BrivoLor game, int preset)
        {
            GraphicsDevice gd = game.GraphicsDevice;
            using (RenderTarget2D frame = new RenderTarget2D(gd, 1280, 720))
            using (Texture2D white = new Texture2D(gd, 1, 1))
            using (SpriteBatch sb = new SpriteBatch(gd))
            {
                white.SetData(new[] { Color.White });
                gd.SetRenderTarget(frame);
                gd.Clear(Color.Black);
                sb.Begin();
                sb.Draw(white, new Rectangle(100, 100, 4, 4), Color.White);
                sb.Draw(white, new Rectangle(300, 300, 4, 4), new Color(60, 60, 60));
                sb.Draw(white, new Rectangle(500, 500, 4, 4), new Color(160, 160, 160));
                sb.End();
                game.bloom.Settings = BloomSettings.PresetSettings[preset];
                game.bloom.brightness_overload = 0;
                game.bloom.Draw(new GameTime());
                // Bloom must leave this same frame bound as the render target, since it blooms the
                // frame in place.
                Assert.Same(frame, gd.GetRenderTargets()[0].RenderTarget);
                // The frame is unbound before its pixels are read back.
                gd.SetRenderTarget(null);
                Color[] pixels = new Color[1280 * 720];
                frame.GetData(pixels);
                return pixels;
            }
        }

        [Fact]
        public void BloomSpreadsOnlySpotsBrighterThanThePresetThreshold()
        {
            using (BrivoLor game = Play.Start())
            {
                // White (1.0) and the 160 grey (about 0.63) pass 0.35; the 60 grey (about 0.24)
                // does not.
                Color[] blurry = Bloom(game, 1); // threshold 0.35
                // Column 106 is two pixels right of the white square, which covers columns 100 to
                // 103, so any red there is glow.
                Assert.True(blurry[101 * 1280 + 106].R > 15);
                Assert.Equal(0, blurry[301 * 1280 + 306].R);
                Assert.Equal(0, blurry[200 * 1280 + 200].R);
                // Inside the 60 grey square the colour stays close to its drawn 60.
                Assert.InRange(blurry[301 * 1280 + 301].R, 55, 62);
                Assert.True(blurry[501 * 1280 + 506].R > 5);

                Color[] sharp = Bloom(game, 0); // threshold 0.7
                Assert.True(sharp[101 * 1280 + 106].R > 15);
                // At 0.7 the 160 grey no longer passes, so the pixel beside it stays black.
                Assert.Equal(0, sharp[501 * 1280 + 506].R);
            }
        }

        [Fact]
        public void GameplayFrameGoesThroughTheRefractionPassAndBloomAndAScreenFlashWhitensIt()
        {
            using (BrivoLor game = Play.Start())
            {
                game.challenge = -1;
                game.wave_num = 2;
                game.sub_state = 0;
                game.next_game_state = GameState.GS_GAMEPLAY;
                Play.Frames(game, 10);
                Color[] frame = new Color[1280 * 720], refraction = new Color[1280 * 720];
                game.previous_frame.GetData(frame);
                game.refraction_target.GetData(refraction);
                // arena is column 400, row 200; outside is column 100, row 100.
                int arena = 200 * 1280 + 400, outside = 100 * 1280 + 100;
                Assert.True(refraction[arena].B > refraction[arena].R + 50); // the arena, drawn in the refraction pass
                Assert.True(frame[arena].B > refraction[arena].B);           // brightened by bloom
                Assert.Equal(Color.Black, frame[outside]);

                // A full-strength flash must turn every pixel near white after one frame.
                game.ScreenFlash(1f);
                Play.Frames(game, 1);
                game.previous_frame.GetData(frame);
                Assert.All(frame, p => Assert.True(p.R > 250 && p.G > 250 && p.B > 250));
            }
        }
    }
}
