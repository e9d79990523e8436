/*
 * Keeps a running time into a sprite sheet, which it fetches by name from the asset manager, and
 * turns that time into a frame index. Set must run before Texture, CurrentFrame or PlaybackPercent
 * are read, because the parameterless constructor loads no sheet.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solroto.Graphics
{
    /// <summary>
    /// Plays the frames of a sprite sheet in order, 12 a second; at the end it starts again when
    /// looping, otherwise it stops on the last frame.
    /// </summary>
    public class AnimatedSprite
    {
        public enum PlaybackState
        {
            Playing,
            Stopped
        }

        /// <summary>
        /// TicksPerSecond / 12 truncates to 833,333 ticks, so 12 frames last 9,999,996 ticks, just
        /// under a second.
        /// </summary>
        private static readonly TimeSpan FRAME_TIME = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 12);

        private SpriteFrameData data;
        private bool loop;
        private TimeSpan elapsed;

        public AnimatedSprite()
        {
            State = PlaybackState.Stopped;
        }

        public AnimatedSprite(string spriteName)
        {
            Set(spriteName, true);
        }

        public PlaybackState State { get; private set; }

        public Texture2D Texture
        {
            get { return data.Texture; }
        }

        public SpriteFrameData.Frame CurrentFrame
        {
            // The index is elapsed time divided by frame time: with 5 frames, 0.2 s is 2,000,000 /
            // 833,333 = 2. The clamp covers a stopped sprite held at exactly Length, which would
            // otherwise give index 5.
            get { return data.Frames[Math.Min((int)(elapsed.Ticks / FRAME_TIME.Ticks), data.Frames.Count - 1)]; }
        }

        public float PlaybackPercent
        {
            get { return (float)elapsed.Ticks / Length.Ticks; }
        }

        private TimeSpan Length
        {
            get { return TimeSpan.FromTicks(FRAME_TIME.Ticks * data.Frames.Count); }
        }

        public void Set(string spriteName, bool loop)
        {
            data = BaseGame.AssetManager.GetSpriteFrameData(spriteName);
            this.loop = loop;
            elapsed = TimeSpan.Zero;
            State = PlaybackState.Playing;
        }

        public void Update(GameTime gameTime)
        {
            if (State == PlaybackState.Stopped)
                return;
            elapsed += gameTime.ElapsedGameTime;
            if (elapsed >= Length)
            {
                // Looping keeps the overshoot. With 5 frames, Length is 4,166,665 ticks, so an
                // elapsed time of 4,500,000 wraps to 333,335.
                if (loop)
                    elapsed = TimeSpan.FromTicks(elapsed.Ticks % Length.Ticks);
                else
                {
                    elapsed = Length;
                    State = PlaybackState.Stopped;
                }
            }
        }
    }
}
