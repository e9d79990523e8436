// Stand-in for the XNA Framework 3.1 (see README): the game loop and its components. The loop is
// real: a fixed step of TargetElapsedTime (1/60 s), paced in real time, Update then Draw each tick
// until Exit. Input for each tick comes from the script on standard input (see Input.cs).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }

    public class GameTime
    {
        public GameTime() { }
        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalRealTime = totalRealTime; ElapsedRealTime = elapsedRealTime;
            TotalGameTime = totalGameTime; ElapsedGameTime = elapsedGameTime;
        }
        public TimeSpan TotalRealTime { get; private set; }
        public TimeSpan ElapsedRealTime { get; private set; }
        public TimeSpan TotalGameTime { get; private set; }
        public TimeSpan ElapsedGameTime { get; private set; }
    }

    public interface IGameComponent { void Initialize(); }

    public class GameComponent : IGameComponent, IDisposable
    {
        public GameComponent(Game game) { Game = game; Enabled = true; }
        public Game Game { get; private set; }
        public bool Enabled { get; set; }
        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game) : base(game) { Visible = true; }
        public bool Visible { get; set; }
        public int DrawOrder { get; set; }
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }
        public override void Initialize() { LoadContent(); }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        public virtual void Draw(GameTime gameTime) { }
    }

    public class GameComponentCollection : List<IGameComponent> { }

    public class GameWindow
    {
        /// <summary>
        /// Title is only stored and no window shows it, unlike XNA, where it sets the window
        /// caption.
        /// </summary>
        public string Title { get; set; }
    }

    public class Game : IDisposable
    {
        private bool exiting;
        internal GraphicsDeviceManager graphicsDeviceManager;

        public Game()
        {
            Components = new GameComponentCollection();
            Content = new ContentManager();
            Window = new GameWindow();
            IsFixedTimeStep = true;
            TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        }

        public GameComponentCollection Components { get; private set; }
        public ContentManager Content { get; set; }
        public GameWindow Window { get; private set; }
        public bool IsFixedTimeStep { get; set; }
        public TimeSpan TargetElapsedTime { get; set; }
        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsDeviceManager == null ? null : graphicsDeviceManager.GraphicsDevice; }
        }

        public void Exit() { exiting = true; }

        /// <summary>Creates the device, initializes, then runs Update and Draw each step until Exit.</summary>
        public void Run()
        {
            if (graphicsDeviceManager != null)
                graphicsDeviceManager.CreateDevice();
            Initialize();
            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan total = TimeSpan.Zero, step = TargetElapsedTime;
            while (!exiting)
            {
                if (!InputScript.Advance())
                {
                    Exit();
                    break;
                }
                total += step;
                // ElapsedRealTime is given the fixed step rather than the measured time, and each
                // tick runs exactly one Update and one Draw. XNA's fixed-step loop instead runs
                // extra Updates to catch up when it falls behind.
                GameTime time = new GameTime(clock.Elapsed, step, total, step);
                Update(time);
                if (exiting)
                    break;
                Draw(time);
                if (GraphicsDevice != null)
                    GraphicsDevice.Present();
                TimeSpan wait = total - clock.Elapsed;
                if (IsFixedTimeStep && wait > TimeSpan.Zero)
                    Thread.Sleep(wait);
            }
            UnloadContent();
        }

        protected virtual void Initialize()
        {
            foreach (IGameComponent component in Components.ToArray())
                component.Initialize();
            LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        /// <summary>
        /// Components update in list order here. XNA instead sorts enabled components by
        /// UpdateOrder, a property this stub's GameComponent does not have.
        /// </summary>
        protected virtual void Update(GameTime gameTime)
        {
            foreach (IGameComponent component in Components.ToArray())
            {
                GameComponent c = component as GameComponent;
                if (c != null && c.Enabled)
                    c.Update(gameTime);
            }
        }

        /// <summary>
        /// Components draw in list order. DrawOrder is stored but never used for sorting here,
        /// whereas XNA draws visible components in ascending DrawOrder.
        /// </summary>
        protected virtual void Draw(GameTime gameTime)
        {
            foreach (IGameComponent component in Components.ToArray())
            {
                DrawableGameComponent c = component as DrawableGameComponent;
                if (c != null && c.Visible)
                    c.Draw(gameTime);
            }
        }

        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }

    public class GraphicsDeviceInformation
    {
        public GraphicsDeviceInformation() { PresentationParameters = new PresentationParameters(); }
        public PresentationParameters PresentationParameters { get; set; }
    }

    public class PreparingDeviceSettingsEventArgs : EventArgs
    {
        public PreparingDeviceSettingsEventArgs(GraphicsDeviceInformation info) { GraphicsDeviceInformation = info; }
        public GraphicsDeviceInformation GraphicsDeviceInformation { get; private set; }
    }

    /// <summary>Creates the (drawing-free) device when the game runs, raising XNA's two events.</summary>
    public class GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            game.graphicsDeviceManager = this;
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
        }

        public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;
        public event EventHandler DeviceCreated;

        public GraphicsDevice GraphicsDevice { get; private set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool PreferMultiSampling { get; set; }
        public bool SynchronizeWithVerticalRetrace { get; set; }
        public ShaderProfile MinimumVertexShaderProfile { get; set; }
        public ShaderProfile MinimumPixelShaderProfile { get; set; }

        internal void CreateDevice()
        {
            GraphicsDeviceInformation info = new GraphicsDeviceInformation();
            info.PresentationParameters.BackBufferWidth = PreferredBackBufferWidth;
            info.PresentationParameters.BackBufferHeight = PreferredBackBufferHeight;
            if (PreparingDeviceSettings != null)
                PreparingDeviceSettings(this, new PreparingDeviceSettingsEventArgs(info));
            GraphicsDevice = new GraphicsDevice(info.PresentationParameters);
            if (DeviceCreated != null)
                DeviceCreated(this, EventArgs.Empty);
        }
    }
}
