/*
 * Game component that owns at most one music loop and also fires one-shot effects. PlayLoop keeps
 * the current loop when the same name is asked for, and otherwise stops it at once and starts a
 * new looping Sound. StopCurrentLoop either stops and disposes the loop immediately or only marks
 * it FadingOut. Update then multiplies its volume by 0.9 each frame and stops it once the volume
 * is at most 0.01. MusicVolume pushes a new value into the current loop unless it is fading, so a
 * volume change does not undo a fade.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using Solroto.Audio;

namespace Solroto.Audio
{
    public class SoundManager : GameComponent
    {
        #region Variables

        private Sound currentLoop;

        private float sfxVolume = 0.5f;
        private float musicVolume = 0.1f;

       #endregion

        #region SoundManager

        // must be created during Game.LoadGraphicsContent()
        public SoundManager(Game game)
            : base(game)
        {
            MediaPlayer.IsRepeating = true;
            // The master volume stays at full; loudness is set per sound through SfxVolume and
            // MusicVolume.
            SoundEffect.MasterVolume = 1.0f;            
        }

        public void StopCurrentSong()
        {
            MediaPlayer.Stop();
        }

        public float SfxVolume
        {
            get
            {
                return sfxVolume;
            }
            set
            {
                sfxVolume = value;
            }
        }

        public float MusicVolume
        {
            get
            {
                return musicVolume;
            }
            set
            {
                musicVolume = value;

                if (currentLoop != null && currentLoop.State != Sound.PlaybackState.FadingOut)
                {
                    currentLoop.Volume = musicVolume;
                }
            }
        }

        public void PlayLoop(string name)
        {
            if (currentLoop != null)
            {
                // The loop is not restarted here; setting Playing cancels a pending fade, and the
                // volume is restored in case the fade had already lowered it.
                if (currentLoop.Name == name)
                {
                    // requesting that the current loop be played again
                    currentLoop.State = Sound.PlaybackState.Playing;
                    currentLoop.Volume = this.MusicVolume;
                    return;
                }

                // A different loop replaces the old one without a fade.
                this.StopCurrentLoop(false);
            }

            // finally, really start the song!
            //
            currentLoop = new Sound(name);
            currentLoop.Play(true);
            // This comes after Play because Play applies SfxVolume; the loop must end up at the
            // music volume.
            currentLoop.Volume = this.MusicVolume;
        }

        public void StopCurrentLoop(bool fade)
        {
            if (currentLoop != null)
            {
                if (fade)
                {
                    currentLoop.State = Sound.PlaybackState.FadingOut;
                }
                else
                {
                    currentLoop.Stop();
                    currentLoop.Dispose();
                    currentLoop = null;
                }
            }
        }

        #endregion

        #region XNA Engine Overrides

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (currentLoop != null && currentLoop.State == Sound.PlaybackState.FadingOut)
            {
                // Example with the default music volume of 0.1: after 21 frames it is about
                // 0.0109, after 22 about 0.0098, so the loop is stopped and disposed on the 23rd
                // faded update.
                if (currentLoop.Volume <= 0.01f)
                {
                    this.StopCurrentLoop(false);
                    return;
                }

                currentLoop.Volume *= 0.9f;
            }
        }

        public void PlaySoundOnce(string name)
        {
            SoundEffect sound = BaseGame.AssetManager.GetSound(name);

            // Pitch and pan are both 0; the effect plays once at the current effects volume and no
            // handle is kept.
            sound.Play(SfxVolume, 0,0);
        }

        #endregion
    }
}
