/*
 * Exposes the AnimatedSpritePlayer that an object uses for sprite playback.
 */
using Solroto.Base;

namespace Solroto.Graphics
{
    public interface ISpritePlayer
    {
        AnimatedSpritePlayer SpritePlayer { get; }
    }
}
