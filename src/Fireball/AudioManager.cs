/*
 * Wraps the XNA XACT audio engine, wave bank and sound bank, which the constructor loads from the
 * given file paths, and routes every sound and music request through them. Most calls first check
 * the game's option_music or option_sfx flag, so turning an option off makes the matching calls do
 * nothing. Update must run each frame so the game can switch music tracks and the engine can
 * advance. Dispose releases the banks before the engine they were built on.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Fireball
{
    public class AudioManager : GameComponent
    {
        AudioEngine engine;
        SoundBank sounds;
        WaveBank waves;
        Cue musicCue;
        /// <summary>
        /// Holds the most recently played cue for each name; playing the same name again overwrites
        /// the entry, so StopCue reaches only the newest instance.
        /// </summary>
        Dictionary<string, Cue> playingCues = new Dictionary<string, Cue>();

        public BrivoLor game;

        public bool enabled = true;

        public AudioManager(Game game, string settingsFile, string waveBankFile, string soundBankFile, BrivoLor g)
            : base(game)
        {
            this.game = g;
            // Instantiate the audio components.
            engine = new AudioEngine(settingsFile);
            waves = new WaveBank(engine, waveBankFile);
            sounds = new SoundBank(engine, soundBankFile);
        }

        public void SetFilter(string filter, float value)
        {
            if (game.option_music)
            {
                // Clamps the value to 0..100 before passing it to the engine, so 130 becomes 100
                // and -5 becomes 0.
                value = MathHelper.Min(100, MathHelper.Max(0, value));
                engine.SetGlobalVariable(filter, value);
            }
        }

        public void SetMusicVolume(float value)
        {
            if (game.option_music)
            {
                // Maps a 0..1 value onto half to full volume: 0 gives 0.5 and 1 gives 1.0.
                engine.GetCategory("Music").SetVolume(0.5f + 0.5f * value);
            }
        }

        public Cue GetCue(string cueName)
        {
            return sounds.GetCue(cueName);
        }

        public void PlayCue(string cueName)
        {
            if (game.option_sfx)
            {
                Cue cue = GetCue(cueName);
                cue.Play();
                playingCues[cueName] = cue;
            }
        }

        public void StopCue(string cueName)
        {
            Cue cue;
            if (playingCues.TryGetValue(cueName, out cue))
            {
                // The entry is removed first so the name no longer refers to a stopped, disposed
                // cue.
                playingCues.Remove(cueName);
                cue.Stop(AudioStopOptions.Immediate);
                cue.Dispose();
            }
        }

        public void PlayMusic(string cueName)
        {
            if (game.option_music)
            {
                // Stopping the current music first keeps a single music cue tracked in musicCue.
                StopMusic();

                this.musicCue = GetCue(cueName);
                this.musicCue.Play();
            }
        }

        public void StopMusic()
        {
            if (game.option_music)
            {
                if (this.musicCue != null)
                {
                    // AsAuthored lets the cue end the way it was authored, unlike the immediate
                    // stop in StopCue.
                    this.musicCue.Stop(AudioStopOptions.AsAuthored);
                    this.musicCue.Dispose();
                    this.musicCue = null;
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (game.option_music || game.option_sfx)
            {
                // Runs only while at least one audio option is on, letting the game pick its next
                // track before the engine processes the frame.
                game.UpdateMusicTrack();
                engine.Update();
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Stops the music, then disposes the sound bank, wave bank and engine in that
                    // order, nulling each so a repeat Dispose skips it; base.Dispose runs even if
                    // one of these throws.
                    StopMusic();
                    if (sounds != null)
                    {
                        sounds.Dispose();
                        sounds = null;
                    }

                    if (waves != null)
                    {
                        waves.Dispose();
                        waves = null;
                    }

                    if (engine != null)
                    {
                        engine.Dispose();
                        engine = null;
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
