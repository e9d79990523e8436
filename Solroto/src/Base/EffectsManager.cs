/*
 * Holds three particle effects (explosion, muzzle flash and thruster), each loaded from a .prt
 * file under the asset root, and passes spawn requests, updates and draws on to them. The
 * explosion uses an animated-texture effect. Initialize must run after the graphics manager has a
 * device and before any other call, because the effect fields stay null until then. Gameplay code
 * such as DeStructure spawns bursts at world positions through Explosion. Each frame the owner
 * calls Update with the elapsed game time and then Draw, which draws explosion, muzzle and
 * thruster in that order on the graphics device.
 */
using Solroto.Graphics;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace Solroto.Base
{
    public class EffectsManager : IDisposable
    {
        Solroto.Graphics.ParticleEffect explosion;
        Solroto.Graphics.ParticleEffect muzzle;
        Solroto.Graphics.ParticleEffect thruster;

        static int count;

        public EffectsManager()
        {

        }

        ~EffectsManager()
        {
            Dispose();
        }

        public void Dispose()
        {

        }

        public void Reset()
        {
            
        }

        public void Initialize()
        {
            explosion = new AnimatedTextureParticleEffect(BaseGame.GraphicsManager.Device,
                Path.Combine(BaseGame.AssetManager.RootAssetsDirectory, "explosion.prt"));

            muzzle = new ParticleEffect(BaseGame.GraphicsManager.Device,
                Path.Combine(BaseGame.AssetManager.RootAssetsDirectory, "muzzle_flash.prt"));

            thruster = new ParticleEffect(BaseGame.GraphicsManager.Device,
                Path.Combine(BaseGame.AssetManager.RootAssetsDirectory, "thruster.prt"));
        }

        public void Explosion(Vector3 where, int numParticles)
        {
            count++;
            explosion.Start(where,null, numParticles);
        }

        public void MuzzleFlash(Vector3 where, int numParticles)
        {
            muzzle.Start(where, null, numParticles);
        }

        public void BigExplosion(Vector3 where, float radius)
        {
            Vector2 position = BaseGame.GraphicsManager.ProjectVector(where);
            radius = Helper.ProjectWorldRadius(radius);
        }

        public void Smoke(Vector3 where)
        {

        }

        public void Thruster(Vector3 where, Vector3 velocity)
        {
            // Each call emits a fixed three particles carrying the given velocity, while explosion
            // and muzzle bursts take their count from the caller and pass no velocity.
            thruster.Start(where, velocity, 3);
        }

        public void Update(GameTime gameTime)
        {
            explosion.Update(gameTime.ElapsedGameTime);
            muzzle.Update(gameTime.ElapsedGameTime);
            thruster.Update(gameTime.ElapsedGameTime);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            explosion.Draw(BaseGame.GraphicsManager.Device);
            muzzle.Draw(BaseGame.GraphicsManager.Device);
            thruster.Draw(BaseGame.GraphicsManager.Device);
        }
    }
}
