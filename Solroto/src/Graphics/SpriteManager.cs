/*
 * Collects sprite and text draw requests during a frame and renders them all at once in
 * DrawSprites. Each request is stored in a preallocated record taken from a free queue and
 * appended to a draw list. DrawSprites draws the lists in request order inside one alpha-blended,
 * deferred sprite batch and returns the records to the free queues. Sprites are always drawn
 * before any text, so text appears on top. The pools hold CAPACITY records of each kind and do not
 * grow, so more requests of one kind than CAPACITY between two DrawSprites calls make
 * Queue.Dequeue throw an InvalidOperationException.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Solroto.Graphics
{
    public class SpriteManager
    {
        /// <summary>
        /// Reusable record for one sprite request; its color defaults to white.
        /// </summary>
        private class DeferredSpriteInfo
        {
            public Texture2D texture;
            public Color color;
            public SpriteEffects flip;
            public Rectangle source;
            public Rectangle dest;

            public DeferredSpriteInfo()
            {
                texture = null;
                color = Color.White;
            }
        }

        /// <summary>
        /// Reusable record for one text request.
        /// </summary>
        private class DeferredTextInfo
        {
            public SpriteFont font;
            public Color color;
            public string text;
            public Vector2 location;

            public DeferredTextInfo()
            {
                font = null;
                color = Color.White;
                text = null;
                location = Vector2.Zero;
            }
        }

        private const int DEFAULT_CAPACITY = 32;

        private SpriteBatch sb;
        
        private DeferredSpriteInfo[] spriteInfos;
        private DeferredTextInfo[] textInfos;

        private Queue<DeferredSpriteInfo> freeSpriteInfos;
        private Queue<DeferredTextInfo> freeTextInfos;

        private Queue<DeferredSpriteInfo> spriteDrawList;
        private Queue<DeferredTextInfo> textDrawList;

        /// <summary>
        /// Number of sprite records and of text records, fixed at construction; the single-argument
        /// constructor uses 32.
        /// </summary>
        private readonly int CAPACITY;

        public SpriteManager(SpriteBatch spriteBatch)
            : this(spriteBatch, DEFAULT_CAPACITY)
        {
        }

        public SpriteManager(SpriteBatch spriteBatch, int capacity)
        {
            sb = spriteBatch;

            CAPACITY = capacity;

            Resize();
        }

        /// <summary>
        /// Allocates both pools and empty draw lists, with every record starting in its free queue.
        /// </summary>
        private void Resize()
        {
            spriteInfos = new DeferredSpriteInfo[CAPACITY];
            freeSpriteInfos = new Queue<DeferredSpriteInfo>(CAPACITY);
            spriteDrawList = new Queue<DeferredSpriteInfo>(CAPACITY);

            for (int i = 0; i < spriteInfos.Length; i++)
            {
                spriteInfos[i] = new DeferredSpriteInfo();
                freeSpriteInfos.Enqueue(spriteInfos[i]);
            }

            textInfos = new DeferredTextInfo[CAPACITY];
            freeTextInfos = new Queue<DeferredTextInfo>(CAPACITY);
            textDrawList = new Queue<DeferredTextInfo>(CAPACITY);

            for (int i = 0; i < textInfos.Length; i++)
            {
                textInfos[i] = new DeferredTextInfo();
                freeTextInfos.Enqueue(textInfos[i]);
            }
        }

        public void DrawSprites()
        {
            // Deferred sorting keeps draw calls in the order they were enqueued, and SaveState
            // restores the device state after End.
            sb.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            while (spriteDrawList.Count > 0)
            {
                DeferredSpriteInfo spriteInfo = spriteDrawList.Dequeue();
                sb.Draw(spriteInfo.texture, spriteInfo.dest, spriteInfo.source, spriteInfo.color,
                    0, Vector2.Zero, spriteInfo.flip, 0);
                // The record goes back to the pool right after drawing, so the next frame's
                // requests can reuse it.
                freeSpriteInfos.Enqueue(spriteInfo);
            }

            while (textDrawList.Count > 0)
            {
                DeferredTextInfo textInfo = textDrawList.Dequeue();
                // Text is always drawn white.
                sb.DrawString(textInfo.font, textInfo.text, textInfo.location, Color.White);
                freeTextInfos.Enqueue(textInfo);
            }
            sb.End();
        }

        /// <summary>
        /// The text is drawn with its top-left corner at the given point during the next
        /// DrawSprites call.
        /// </summary>
        public void EnqueueText(SpriteFont font, string text, Point location)
        {
            really_enqueue_text(font, text, location);
        }

        public void EnqueueSprite(Texture2D texture)
        {
            EnqueueSprite(texture, 0, 0);
        }

        public void EnqueueSprite(Texture2D texture, int x, int y)
        {
            // Full-texture overloads draw the whole texture at its own size, with its top-left
            // corner at (x, y).
            Rectangle source = new Rectangle(0, 0, texture.Width, texture.Height);
            Rectangle dest = new Rectangle(x, y, texture.Width, texture.Height);
            really_enqueue_sprite(texture, source, dest, null);
        }

        public void EnqueueSprite(Texture2D texture, Point location)
        {
            EnqueueSprite(texture, location.X, location.Y);
        }

        public void EnqueueSprite(Texture2D texture, Point location, Color modulate)
        {
            Rectangle source = new Rectangle(0, 0, texture.Width, texture.Height);
            Rectangle dest = new Rectangle(location.X, location.Y, texture.Width, texture.Height);
            really_enqueue_sprite(texture, source, dest, modulate);
        }

        public void EnqueueSprite(Texture2D texture, Rectangle source, Point location)
        {
            EnqueueSprite(texture, source, location.X, location.Y, null);
        }

        public void EnqueueSprite(Texture2D texture, Rectangle source, Point location, Color modulate)
        {
            EnqueueSprite(texture, source, location.X, location.Y, modulate);
        }

        /// <summary>
        /// The destination takes the source rectangle's size, so a 16x16 source at (100, 50) covers
        /// 100 to 116 by 50 to 66 on screen.
        /// </summary>
        public void EnqueueSprite(Texture2D texture, Rectangle source, int x, int y, Color? color)
        {
            Rectangle dest = new Rectangle(x, y, source.Width, source.Height);
            really_enqueue_sprite(texture, source, dest, color);
        }

        public void EnqueueSprite(AnimatedSprite sprite, Point location, Color? modulate)
        {
            // The animation frame is read now, not in DrawSprites, so the queued sprite keeps the
            // frame that was current at enqueue time.
            Rectangle source = sprite.CurrentFrame.Rectangle;
            Rectangle dest = new Rectangle(location.X, location.Y, source.Width, source.Height);
            really_enqueue_sprite(sprite.Texture, source, dest, modulate);
        }

        public void EnqueueSprite(AnimatedSprite sprite, Point location)
        {
            EnqueueSprite(sprite, location.X, location.Y);
        }

        /// <summary>
        /// The only AnimatedSprite overload that can scale: the frame is stretched to fill dest.
        /// </summary>
        public void EnqueueSprite(AnimatedSprite sprite, Rectangle dest)
        {
            Rectangle source = sprite.CurrentFrame.Rectangle;
            really_enqueue_sprite(sprite.Texture, source, dest, null);
        }

        public void EnqueueSprite(AnimatedSprite sprite, int x, int y)
        {
            Rectangle source = sprite.CurrentFrame.Rectangle;
            Rectangle dest = new Rectangle(x, y, source.Width, source.Height);
            really_enqueue_sprite(sprite.Texture, source, dest, null);
        }

        /// <summary>
        /// Takes both rectangles as given, so the source is stretched to the destination size; a
        /// null modulate means white.
        /// </summary>
        public void EnqueueSprite(Texture2D texture, Rectangle source, Rectangle dest, Color? modulate)
        {
            really_enqueue_sprite(texture, source, dest, modulate);
        }

        private void really_enqueue_sprite(Texture2D texture, Rectangle source, Rectangle dest, Color? modulate)
        {
            // Every public sprite overload ends here, so no queued sprite is ever flipped.
            really_enqueue_sprite(texture, source, dest, modulate, SpriteEffects.None);
        }

        private void really_enqueue_sprite(Texture2D texture, Rectangle souce, Rectangle dest, Color? modulate, SpriteEffects flip)
        {
            DeferredSpriteInfo info = freeSpriteInfos.Dequeue();
            // A null modulate means white, which draws the texture unchanged.
            info.color = modulate.HasValue ? modulate.Value : Color.White;
            info.texture = texture;
            info.source = souce;
            info.dest = dest;
            info.flip = flip;
            spriteDrawList.Enqueue(info);
        }

        private void really_enqueue_text(SpriteFont font, string text, Point location)
        {
            DeferredTextInfo info = freeTextInfos.Dequeue();
            info.text = text;
            info.font = font;
            // The integer point is converted to a vector, as DrawString needs.
            info.location = new Vector2(location.X, location.Y);
            textDrawList.Enqueue(info);
        }
    }
}
