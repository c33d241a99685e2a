using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;

namespace Fireball.Tests
{
    // Runs BrivoLor as Program builds it, a frame at a time: each frame pumps SDL's events as MonoGame's
    // run loop does, then runs one Update and Draw. Input comes from the pad stand-in.
    public static class Play
    {
        /// <summary>
        /// Each process gets its own folder, so test processes running at once never share saves.
        /// </summary>
        public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "fireball-tests-" + Environment.ProcessId);

        static readonly FieldInfo platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance);

        public static BrivoLor Start()
        {
            EasyStorage.SharedSaveDevice.RootFolder = SaveFolder;
            // a disposed game shuts OpenAL down but leaves SoundEffect marked initialized: let the next game open it again
            FieldInfo audio = typeof(Microsoft.Xna.Framework.Audio.SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            audio.SetValue(null, Enum.ToObject(audio.FieldType, 0));
            BrivoLor game = new BrivoLor();
            // The previous game's Dispose quit SDL, so the pad is attached again to each new game.
            StartupHook.Attach();
            Frames(game, 1);
            return game;
        }

        public static void Frames(BrivoLor game, int count)
        {
            object p = platform.GetValue(game);
            MethodInfo pump = p.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < count; i++)
            {
                // RunOneFrame alone doesn't pump SDL events. The pad's Update runs in this pump,
                // so its changes reach this frame.
                pump.Invoke(p, null);
                game.RunOneFrame();
            }
        }

        public static bool Until(BrivoLor game, Func<bool> done, int max_frames = 600)
        {
            for (int i = 0; i < max_frames && !done(); i++)
                Frames(game, 1);
            // Checked once more so a condition met on the last frame still counts; false means it
            // timed out.
            return done();
        }

        // Plays a pad script and runs frames for the seconds it takes.
        public static void Pad(BrivoLor game, string script, double seconds = 0.3)
        {
            StartupHook.Play(script);
            Stopwatch clock = Stopwatch.StartNew();
            // This uses wall time, not frames, because the pad script times itself with a clock.
            while (clock.Elapsed.TotalSeconds < seconds)
                Frames(game, 1);
        }
    }
}
