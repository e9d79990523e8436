/*
 * Plays short animated sprites at screen points using two fixed pools: sixteen sprites and sixteen
 * playback records. PlaySprite takes one of each from its free queue and pairs them. Update
 * advances every active sprite and applies an optional shake. When a sprite stops, Update returns
 * the pair to the queues. Draw hands each active sprite to a SpriteManager, and Reset puts every
 * pooled object back at once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Solroto.Graphics;

namespace Solroto.Base
{
    public class AnimatedSpritePlayer : IUpdateable
    {
        private const int NUM_SPRITES = 16;
        private const int NUM_INFOS = 16;

        /// <summary>
        /// The arrays own every pooled object, and the free queues hold references to these same
        /// instances. Draw and Update walk the info array by index, so draw order follows slot
        /// order, not play order.
        /// </summary>
        private AnimatedSprite[] sprites;
        private SpritePlaybackInfo[] infos;

        private Queue<AnimatedSprite> freeSprites;
        private Queue<SpritePlaybackInfo> freeInfos;

        public AnimatedSpritePlayer()
        {
            sprites = new AnimatedSprite[NUM_SPRITES];
            freeSprites = new Queue<AnimatedSprite>(NUM_SPRITES);

            for (int i = 0; i < sprites.Length; ++i)
            {
                sprites[i] = new AnimatedSprite();
                freeSprites.Enqueue(sprites[i]);
            }

            infos = new SpritePlaybackInfo[NUM_INFOS];
            freeInfos = new Queue<SpritePlaybackInfo>(NUM_INFOS);

            for (int i = 0; i < infos.Length; ++i)
            {
                infos[i] = new SpritePlaybackInfo();
                freeInfos.Enqueue(infos[i]);
            }
        }

        /// <summary>
        /// Rebuilds both free queues from the full arrays and marks every record inactive, so
        /// anything still playing drops out of Draw and Update at once. The Clear calls keep an
        /// entry from being queued twice and handed to two plays.
        /// </summary>
        public void Reset()
        {
            freeInfos.Clear();
            freeSprites.Clear();
            for (int i = 0; i < infos.Length; ++i)
            {
                freeInfos.Enqueue(infos[i]);
                infos[i].active = false;
                infos[i].sprite = null;
                infos[i].shake = false;
            }
            for (int i = 0; i < sprites.Length; ++i)
            {
                freeSprites.Enqueue(sprites[i]);
            }
        }

        public void PlaySprite(string spriteName, Point location, bool loop)
        {
            PlaySprite(spriteName, location, null, null, loop, false);
        }

        public void PlaySprite(string spriteName, Point location, int? width, int? height, bool loop, bool shake)
        {
            // Queue.Dequeue throws InvalidOperationException on an empty queue, so a seventeenth
            // sprite cannot start while sixteen are playing.
            AnimatedSprite sprite = freeSprites.Dequeue();
            sprite.Set(spriteName, loop);
            SpritePlaybackInfo info = freeInfos.Dequeue();
            info.active = true;
            info.location = location;
            info.sprite = sprite;
            info.shake = shake;
            // actual holds the unshaken anchor that Update drifts and jitters around; it is only
            // set and read when shake is on.
            if (shake)
                info.actual = location;
            info.width = width;
            info.height = height;
        }
        public void Draw(SpriteManager spriteManager)
        {
            for (int i = 0; i < infos.Length; ++i)
            {
                if (infos[i].active)
                {
                    // A size is used only when both dimensions are present; with only one given,
                    // the sprite is placed by location alone.
                    if (infos[i].width.HasValue && infos[i].height.HasValue)
                    {
                        Rectangle rect = new Rectangle(infos[i].location.X, infos[i].location.Y, infos[i].width.Value, infos[i].height.Value);
                        spriteManager.EnqueueSprite(infos[i].sprite, rect);
                    }
                    else
                    {
                        spriteManager.EnqueueSprite(infos[i].sprite, infos[i].location);
                    }
                }
            }
        }

        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < infos.Length; ++i)
            {
                if (infos[i].active)
                {
                    // A sprite is recycled on the first Update after it reports Stopped, instead
                    // of being updated again. Clearing the reference detaches the record from a
                    // sprite that another play may take next.
                    if (infos[i].sprite.State == AnimatedSprite.PlaybackState.Stopped)
                    {
                        infos[i].active = false;
                        infos[i].shake = false;
                        freeInfos.Enqueue(infos[i]);
                        freeSprites.Enqueue(infos[i].sprite);
                        infos[i].sprite = null;
                        
                    }
                    else
                    {
                        infos[i].sprite.Update(gameTime);

                        if (infos[i].shake)
                        {
                            float percent = infos[i].sprite.PlaybackPercent;

                            // For the first 40% of playback, the anchor drifts right by (int)((1 -
                            // p²) * 4) pixels per update. For example, p = 0.2 gives 3.84,
                            // truncated to 3. The drawn point is offset on each axis by
                            // Helper.RandomBetween(-6, 6). After that, the sprite rests on the
                            // drifted anchor, not its starting point.
                            if (percent < 0.4f)
                            {
                                float xOffset = (float)(1.0 - Math.Pow(percent, 2));
                                infos[i].actual.X += (int)(xOffset * 4);
                                infos[i].location.X = infos[i].actual.X + Helper.RandomBetween(-6, 6);
                                infos[i].location.Y = infos[i].actual.Y + Helper.RandomBetween(-6, 6);
                            }
                            else
                            {
                                infos[i].location = infos[i].actual;
                            }
                        }
                    }
                }
            }
        }

        private class SpritePlaybackInfo
        {
            public AnimatedSprite sprite;
            public Point location;
            public Point actual;
            public bool active;
            public int? width;
            public int? height;
            public bool shake;
            public SpritePlaybackInfo()
            {
                this.sprite = null;
                this.location = Point.Zero;
                this.active = false;
                this.width = null;
                this.height = null;
                this.shake = false;
            }
        }
    }
}
