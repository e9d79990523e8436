/*
 * Wraps a sound effect fetched from the asset manager and creates a single playback instance for
 * it on the first Play call. Later Play calls reuse that instance, stopping it first when the loop
 * setting changes. State is a plain property: Play and Stop set it, and callers may also set it
 * directly, for example to mark a fade. Volume and Stop work on the instance, so Play must have
 * been called before either is used.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using Solroto.Audio;

namespace Solroto.Audio
{
    public class Sound : IDisposable
    {
        public enum PlaybackState
        {
            Playing,
            Stopped,
            FadingOut,
        }

        public PlaybackState State
        {
            get;
            set;
        }

        private readonly SoundEffect sfx;
        private SoundEffectInstance instance;

        public Sound(string name)
        {
            sfx = BaseGame.AssetManager.GetSound(name);
            // Name reads this back, and SoundManager compares it to tell whether a requested loop
            // is already the current one.
            sfx.Name = name;

            State = PlaybackState.Stopped;
        }

        public float Volume
        {
            get
            {
                return instance.Volume;
            }
            set
            {
                instance.Volume = value;
            }
        }

        public string Name
        {
            get
            {
                return sfx.Name;
            }
        }

        ~Sound()
        {
            // Dispose nulls the instance after releasing it, so a second call from here after an
            // explicit Dispose does nothing.
            Dispose();
        }

        public void Dispose()
        {
            if (instance != null)
            {
                instance.Dispose();
                instance = null;
            }
        }

        public void Play()
        {
            Play(false);
        }

        public void Play(bool repeat)
        {
            if (instance == null)
            {
                // The loop flag is set on the fresh instance before its first Play.
                instance = sfx.CreateInstance();
                instance.IsLooped = repeat;
            }
            else if (instance.IsLooped != repeat)
            {
                // The instance is stopped before its loop flag changes, so the Play below starts
                // it again from the beginning.
                instance.Stop();
                instance.IsLooped = repeat;
            }

            State = PlaybackState.Playing;

            // Every Play resets the volume to the global effects volume; SoundManager then
            // overrides it for music loops.
            instance.Volume = BaseGame.SoundManager.SfxVolume;
            instance.Play();
         }       

        public void Stop()
        {
            State = PlaybackState.Stopped;

            instance.Stop();
        }
    }
}
