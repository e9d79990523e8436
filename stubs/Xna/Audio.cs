// Stand-in for the XNA Framework 3.1 (see README): audio, music and video. They are silent but keep
// real state (playing, paused, stopped, looping, volume); a sound or video that does not loop stops
// once its placeholder's duration has passed in real time.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState { Playing, Paused, Stopped }

    public class SoundEffect : IDisposable
    {
        public SoundEffect(string name, TimeSpan duration) { Name = name; Duration = duration; }
        /// <summary>
        /// A plain auto-property that starts at 0 and that nothing here reads; in XNA the master
        /// volume starts at 1 and scales every sound.
        /// </summary>
        public static float MasterVolume { get; set; }
        public string Name { get; set; }
        public TimeSpan Duration { get; private set; }

        /// <summary>
        /// Pitch and pan are ignored and the result is always true; XNA applies both and can return
        /// false when a sound cannot be played.
        /// </summary>
        public bool Play(float volume, float pitch, float pan)
        {
            SoundEffectInstance instance = CreateInstance();
            instance.Volume = volume;
            instance.Play();
            return true;
        }

        public SoundEffectInstance CreateInstance() { return new SoundEffectInstance(this); }
        public void Dispose() { }
    }

    public class SoundEffectInstance : IDisposable
    {
        private readonly Media.Playback playback;
        internal SoundEffectInstance(SoundEffect effect) { playback = new Media.Playback(effect.Duration); }
        public float Volume { get; set; }
        public bool IsLooped { get { return playback.IsLooped; } set { playback.IsLooped = value; } }
        public SoundState State { get { return (SoundState)playback.State; } }
        public void Play() { playback.Play(); }
        public void Pause() { playback.Pause(); }
        public void Resume() { playback.Resume(); }
        public void Stop() { playback.Stop(); }
        public void Dispose() { playback.Stop(); }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState { Stopped, Playing, Paused }

    /// <summary>Play/pause/stop over a length of time, measured on the real clock.</summary>
    internal class Playback
    {
        private readonly TimeSpan duration;
        private readonly Stopwatch clock = new Stopwatch();
        private bool playing;
        internal Playback(TimeSpan duration) { this.duration = duration; }
        internal bool IsLooped;
        internal MediaState State
        {
            get
            {
                if (playing && !clock.IsRunning)
                    return MediaState.Paused;
                if (playing && !IsLooped && clock.Elapsed >= duration)
                    playing = false;
                return playing ? MediaState.Playing : MediaState.Stopped;
            }
        }
        internal void Play() { playing = true; clock.Restart(); }
        internal void Pause() { if (playing) clock.Stop(); }
        internal void Resume() { if (playing) clock.Start(); }
        internal void Stop() { playing = false; clock.Reset(); }
    }

    public class Song
    {
        public Song(string name, TimeSpan duration) { Name = name; Duration = duration; }
        public string Name { get; private set; }
        public TimeSpan Duration { get; private set; }
    }

    public static class MediaPlayer
    {
        public static bool IsRepeating { get; set; }
        /// <summary>
        /// Has an empty body; XNA's MediaPlayer.Stop halts the song that is playing.
        /// </summary>
        public static void Stop() { }
    }

    public class Video
    {
        public Video(string name, TimeSpan duration, int width, int height) { Name = name; Duration = duration; Width = width; Height = height; }
        public string Name { get; private set; }
        public TimeSpan Duration { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public class VideoPlayer : IDisposable
    {
        private Playback playback = new Playback(TimeSpan.Zero);
        private Texture2D frame;
        private bool looped;
        public float Volume { get; set; }
        public bool IsLooped { get { return looped; } set { looped = value; playback.IsLooped = value; } }
        public MediaState State { get { return playback.State; } }
        public void Play(Video video)
        {
            frame = new Texture2D(null, video.Width, video.Height) { Name = "video:" + video.Name };
            playback = new Playback(video.Duration) { IsLooped = looped };
            playback.Play();
        }
        public void Pause() { playback.Pause(); }
        public void Resume() { playback.Resume(); }
        public void Stop() { playback.Stop(); }
        /// <summary>The current frame: a texture named after the video, made once a Play.</summary>
        public Texture2D GetTexture() { return frame; }
        public void Dispose() { playback.Stop(); }
    }
}
