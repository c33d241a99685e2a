/*
 * Checks the sound wiring. The first test scans every .cs file under src for cue names passed as
 * string literals, adds the game's music names and confirms the loaded sound bank knows each one.
 * The other two read private fields of AudioManager and AudioEngine by reflection to get hold of
 * live Cue objects. With those they check that a music switch fades the old cue before starting
 * the new one, and that StopCue stops and disposes a cue PlayCue started.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Fireball.Tests
{
    public class SoundTests
    {
        [Fact]
        public void EveryCueTheSourcePlaysIsInTheSoundBank()
        {
            // Walks up from the build output folder until it reaches the folder holding
            // Fireball.sln.
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Fireball.sln")))
                root = Path.GetDirectoryName(root);
            // Captures the first argument of the four calls only when it is a string literal.
            // Names built at run time are not found, which is why music_names are added below.
            Regex call = new Regex("(?:PlayCue|PlayMusic|GetCue|StopCue)\\(\\s*\"([^\"]+)\"");
            string[] names = Directory.GetFiles(Path.Combine(root, "src"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => call.Matches(File.ReadAllText(f)).Select(m => m.Groups[1].Value)).ToArray();
            // Guards against the scan silently matching nothing.
            Assert.Contains("player_death", names);

            using (BrivoLor game = Play.Start())
            {
                string[] missing = names.Concat(game.music_names).Distinct().Where(name =>
                {
                    // GetCue throwing ArgumentException marks a name as missing; a found cue is
                    // disposed right away.
                    try { game.audio.GetCue(name).Dispose(); return false; }
                    catch (ArgumentException) { return true; }
                }).ToArray();
                Assert.Empty(missing);
            }
        }

        [Fact]
        public void SwitchingTheMusicTrackFadesOutTheOldCueThenPlaysTheNewOne()
        {
            FieldInfo music_cue = typeof(AudioManager).GetField("musicCue", BindingFlags.NonPublic | BindingFlags.Instance);
            using (BrivoLor game = Play.Start())
            {
                Assert.True(Play.Until(game, () => game.music_track_playing == 0, 5));
                // Nine more frames so track 0's cue is fully under way before the switch.
                Play.Frames(game, 9);
                Cue old = (Cue)music_cue.GetValue(game.audio);
                Assert.Equal(game.music_names[0], old.Name);
                Assert.True(old.IsPlaying);

                game.PlayMusicTrack(1);
                Play.Frames(game, 3);
                Assert.Equal(0, game.music_track_playing);
                // Three frames after the request the old track still plays and music_fade sits
                // between 0.85 and 0.95, so the fade-out is partway done.
                Assert.InRange(game.music_fade, 0.85f, 0.95f);
                Assert.True(old.IsPlaying);

                Assert.True(Play.Until(game, () => game.music_track_playing == 1, 30));
                Cue cue = (Cue)music_cue.GetValue(game.audio);
                Assert.Equal(game.music_names[1], cue.Name);
                Assert.True(cue.IsPlaying);
                // Once track 1 takes over, the old cue is stopped and also disposed.
                Assert.False(old.IsPlaying);
                Assert.True(old.IsDisposed);
            }
        }

        [Fact]
        public void StopCueStopsTheCueThatPlayCueStarted()
        {
            FieldInfo engine = typeof(AudioManager).GetField("engine", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo active = typeof(AudioEngine).GetField("ActiveCues", BindingFlags.NonPublic | BindingFlags.Instance);
            using (BrivoLor game = Play.Start())
            {
                string name = game.music_names[1];
                game.audio.PlayCue(name);
                Play.Frames(game, 3);
                // PlayCue is called without using a result, so the cue is found in the engine's
                // active list. Single also requires exactly one playing cue with that name.
                Cue cue = ((List<Cue>)active.GetValue(engine.GetValue(game.audio))).Single(c => c.Name == name);
                Assert.True(cue.IsPlaying);

                game.audio.StopCue(name);
                Play.Frames(game, 1);
                Assert.False(cue.IsPlaying);
                // One frame after StopCue the cue is both stopped and disposed.
                Assert.True(cue.IsDisposed);
            }
        }
    }
}
