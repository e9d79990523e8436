/*
 * Shared gravity value of -100 that Decoy and DecoyBomb read; static readonly, so fixed once
 * initialized.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Solroto.Physics
{
    public static class PhysicsConstants
    {
        public static readonly float Gravity = -100.0f;
    }
}
