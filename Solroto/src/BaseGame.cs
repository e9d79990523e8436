using System;
using System.IO;
using Microsoft.Xna.Framework;
using Solroto.Audio;
using Solroto.Base;
using Solroto.Gameplay;
using Solroto.Graphics;
using Solroto.Utility;

namespace Solroto
{
    /// <summary>
    /// The engine's game: creates the managers that every part reaches through these statics, and
    /// drives the state stack on each update and draw.
    /// </summary>
    public class BaseGame : Game
    {
        public static GraphicsManager GraphicsManager { get; private set; }
        public static AssetManager AssetManager { get; private set; }
        public static SoundManager SoundManager { get; private set; }
        public static InputManager InputManager { get; private set; }
        public static GameStateManager GameStateManager { get; private set; }
        public static EffectsManager EffectsManager { get; set; }
        public static Stats Stats { get; private set; }

        public static FirstPersonCamera camera;

        public static Camera Camera
        {
            get { return camera; }
        }

        /// <summary>
        /// Initializes a new state of type T and pushes it on top.
        /// </summary>
        public static void PushState<T>() where T : GameState, new()
        {
            T state = new T();
            state.Initialize();
            GameStateManager.Push(state);
        }

        public BaseGame()
        {
            // Absolute, because the asset managers build names that already start with the root.
            Content.RootDirectory = Path.Combine(AppContext.BaseDirectory, "Content");
            // Before the graphics manager, whose device creation loads effects through it.
            AssetManager = new AssetManager(Content);
            GraphicsManager = new GraphicsManager(this, 1280, 720);
            SoundManager = new SoundManager(this);
            Components.Add(SoundManager);
            InputManager = new InputManager();
            GameStateManager = new GameStateManager(this);
            Stats = new Stats();
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            InputManager.Update(gameTime);
            GameStateManager.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsManager.SetViewMatrix(Camera.ViewMatrix);
            GraphicsManager.Begin();
            GraphicsManager.ResetRenderStates();
            GameStateManager.Draw(gameTime);
            // The gamma pass, with the brightness and contrast from the options.
            GraphicsManager.End();
            Stats.Reset();
            base.Draw(gameTime);
        }
    }
}
