/*
 * Runs the game shell. The constructor points Global's level-end and level-launch delegates at the
 * static EndLevel and LaunchLevel, and LoadContent stacks a storage-setup state over a LoadScreen
 * whose worker thread calls DoLoad to fill the static level and music tables. LaunchLevel clones a
 * stored level, unwinds the state stack down to the title screen and pushes a Simulation or
 * BossFight. EndLevel plays the outcome sound, updates saved scores, and either swaps a finished
 * Simulation for a LevelEnd summary or goes straight to the next level. The string "NULL" ends
 * each NextLevel chain and leads to the credits.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.Threading;
using Solroto;
using Solroto.Base;
using Solroto.Graphics;
using Solroto.Gameplay;
using Solroto.Gamestates;
using Solroto.Utility;


namespace TheGame
{
    #region dialogResult enumeration
    /// <summary>
    /// Enumeration for the return value of a "dialog".
    /// </summary>
    public enum DialogResult
    {
        Ok,
        Cancel,
    }
    #endregion


    public class Game1 : BaseGame
    {
        /// <summary>
        /// Nothing in this class sets it to true; Update checks it once per frame and exits the
        /// game when it is set.
        /// </summary>
        public static bool Quit = false;

        private static Solroto.Gameplay.ScoreManager scoreManager;
        /// <summary>
        /// Level templates keyed by file name with extension, such as "LEVEL01a.level". This is the
        /// same form NextLevel, the score lookups and levelMusic use. It is filled by load_levels
        /// on the loader thread.
        /// </summary>
        private static Dictionary<string, Level> levels;
        /// <summary>
        /// Maps each level file name to the song name that LaunchLevel passes to PlayLoop; it is
        /// filled by setup_songs.
        /// </summary>
        private static Dictionary<string, string> levelMusic;

        public static Solroto.Gameplay.ScoreManager ScoreManager
        {
            get { return Game1.scoreManager; }
        }

        private FpsCounter fps;

        public Game1()
        {
            BaseGame.camera = new FirstPersonCamera();
            BaseGame.camera.Position = new Vector3(-3f, 46f, 132f);
            // -3.141 is close to -π, half a turn of yaw.
            BaseGame.camera.Yaw = -3.141f;
            BaseGame.camera.Pitch = 0;

            IsFixedTimeStep = true;

            // Gameplay code ends and starts levels through these Global delegates, which run this
            // class's static methods.
            Global.LevelEndCallback = new Global.LevelCallback(EndLevel);
            Global.LaunchLevel = new Global.LaunchLevelDelegate(LaunchLevel);

            GamerServicesComponent gamerService = new GamerServicesComponent(this);
            Components.Add(gamerService);

            // Created in the constructor, so it exists before any level is launched or ended.
            scoreManager = new Solroto.Gameplay.ScoreManager();
            Window.Title = "CannonBotGo";
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        private static int process_soldiers(Solroto.Gameplay.Simulation sim)
        {
            // Counts enemies still alive at level end; enemies in the Dead state are not counted
            // as surviving soldiers.
            IList<Enemy> enemies = sim.GatherObjects<Enemy>();
            int soldiers = 0;

            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies[i].AIState != Enemy.EnemyState.Dead)
                    soldiers++;
            }

            return soldiers;
        }

        /// <summary>
        /// Carries a soldier count forward from a finished level to the levels after it in its
        /// NextLevel chain, then saves all scores.
        /// </summary>
        public static void PropagateSoldierCount(Level start, int howMany)
        {
            if (start.NextLevel != "NULL")
            {
                ScoreManager.ScoreInfo score = ScoreManager.GetScoreInfo(start.NextLevel);

                // If the next level's saved count is at or below howMany, only that level is
                // raised. Otherwise every level from the next one to the end of the chain is set
                // to howMany. For example, with howMany 3, a next level holding 2 becomes 3 and
                // the rest stay as they are. A next level holding 5 becomes 3, and so does every
                // later level.
                if (score.Soldiers <= howMany)
                {
                    score.Soldiers = howMany;
                }
                else
                {
                    Level l = levels[start.NextLevel];

                    while (l != null)
                    {
                        score = ScoreManager.GetScoreInfo(l.Filename);
                        score.Soldiers = howMany;

                        if (l.NextLevel == "NULL")
                            l = null;
                        else
                            l = levels[l.NextLevel];
                    }
                }
            }

            // Saving happens even when start is the last level and nothing changed.
            ScoreManager.SaveScores();
        }

        /// <summary>
        /// Runs through Global.LevelEndCallback. It first handles the outcome-specific sound and
        /// score work, then unwinds the stack to the gameplay state that ended.
        /// </summary>
        private static void EndLevel(Global.EndType endType)
        {
            switch (endType)
            {
                // A loss to the boss returns early: no soldier tally and no next level, only the game-over
                // state on top of the stack.
                case Global.EndType.LostToBoss:
                    {
                        BaseGame.PushState<GameOver>();
                        return;
                    }

                case Global.EndType.TimeUp:
                    {
                        BaseGame.SoundManager.PlaySoundOnce("fail");
                        break;
                    }

                case Global.EndType.HitSwitch:
                    BaseGame.SoundManager.PlaySoundOnce("victory");
                    break;

                // A boss win grades the current level BossDefeated, carries the soldier count forward and
                // unlocks the next level before the stack is unwound.
                case Global.EndType.KilledBoss:
                    {
                        ScoreManager.ScoreInfo score = ScoreManager.GetScoreInfo(Global.CurrentScene.Filename);
                        score.Grade = Grade.BossDefeated;

                        if (Global.CurrentScene.NextLevel != "NULL")
                        {
                            ScoreManager.ScoreInfo next = ScoreManager.GetScoreInfo(Global.CurrentScene.NextLevel);
                            next.Unlocked = true;
                        }
                        // Saves the scores, so it comes after the unlock.
                        PropagateSoldierCount(Global.CurrentScene, Global.SoldierCount);
                        break;
                    }
            }

            // Pops and shuts down every state stacked above the nearest Simulation or BossFight.
            while (!(GameStateManager.Peek() is Simulation ||
                GameStateManager.Peek() is Solroto.Gameplay.BossFight))
                GameStateManager.Pop().Shutdown();

            GameState current = GameStateManager.Peek();

            // A finished Simulation is popped and replaced by a LevelEnd built from it and its
            // soldier count. Its objects are cleared and it is shut down only after LevelEnd has
            // read it, and no level is launched here.
            if (current is Simulation)
            {
                GameStateManager.Pop();
                Simulation sim = current as Simulation;
                int soldiers = process_soldiers(sim);

                // A TimeUp ending adds one to the surviving soldiers.
                if (endType == Global.EndType.TimeUp)
                    soldiers++;

                LevelEnd levelEnd = new LevelEnd(sim, soldiers);
                levelEnd.Initialize();
                GameStateManager.Push(levelEnd);
                current.Objects.Clear();
                current.Shutdown();
                return;
            }

            // Reached only when a BossFight is on top. It stays on the stack, and LaunchLevel pops
            // and shuts it down while unwinding.
            LaunchLevel(Global.CurrentScene.NextLevel,
                Solroto.Gameplay.Level.TransitionType.None);
        }

        /// <summary>
        /// Restarts by launching a fresh clone of the current level's file, with no transition.
        /// </summary>
        public static void ResetCurrentLevel()
        {
            LaunchLevel(Global.CurrentScene.Filename, Solroto.Gameplay.Level.TransitionType.None);
        }

        private static void BeatTheGame()
        {
            BaseGame.PushState<Credits>();
        }

        /// <summary>
        /// Starts the named level, or shows the credits when the name is "NULL". Every state above
        /// the title screen is cleared first.
        /// </summary>
        private static void LaunchLevel(string level,
            Solroto.Gameplay.Level.TransitionType transition)
        {
            if (level == "NULL")
            {
                BeatTheGame();
                return;
            }

            // The scene being played is a clone, not the object held in levels, so the next launch
            // of this name starts from the stored template.
            Level l = (Level)levels[level].Clone();
            Solroto.Gamestates.Global.CurrentScene = l;
            Global.ReallyUpdateTimer = true;
            // The countdown restarts at the level's TimeLimit, read as seconds.
            Global.TimeLeft = TimeSpan.FromSeconds(
                Solroto.Gamestates.Global.CurrentScene.TimeLimit);

            GameState state = null;

            // A state on top that is not gameplay, a level summary, the title screen or the empty
            // state is popped and held here. It is pushed back above the new level at the end, so
            // it stays on top.
            if (!(GameStateManager.Peek() is Solroto.Gameplay.BossFight ||
                GameStateManager.Peek() is Solroto.Gameplay.Simulation ||
                GameStateManager.Peek() is Solroto.Gameplay.LevelEnd ||
                GameStateManager.Peek() is TitleScreen ||
                GameStateManager.Peek() is GameStateManager.NullState))
                state = GameStateManager.Pop();

            // Pops and shuts down everything left above the title screen or empty state, including
            // any previous Simulation, BossFight or LevelEnd.
            while (!(GameStateManager.Peek() is TitleScreen ||
                GameStateManager.Peek() is GameStateManager.NullState))
            {
                GameState s = GameStateManager.Pop();
                s.Shutdown();
            }

            // The starting soldier count is the one saved for this level, which
            // PropagateSoldierCount writes when an earlier level ends.
            Global.SoldierCount = ScoreManager.GetScoreInfo(level).Soldiers;
            GameState ls = null;

            if (l.LevelType == LevelType.Normal)
            {
                ls = new Simulation(l, transition);
                Global.SoldersToKill = 0;
            }
            else if (l.LevelType == LevelType.BossFight)
            {
                ls = new BossFight(l);
                // Boss fights start with a kill target of 999; normal levels start with 0.
                Global.SoldersToKill = 999;
            }

            // ls stays null for any level type other than Normal or BossFight, and this call then
            // throws.
            ls.Initialize();
            GameStateManager.Push(ls);
            // The level name must have an entry in levelMusic (see WhichSong).
            string song = WhichSong(level);
            BaseGame.SoundManager.PlayLoop(song);

            if (state != null)
                GameStateManager.Push(state);
        }

        /// <summary>
        /// Loads every file directly inside the texture folder under its name without extension;
        /// Directory.GetFiles does not search subfolders. Sprites, models and sounds follow the
        /// same pattern.
        /// </summary>
        private void load_textures()
        {
            string root = BaseGame.AssetManager.TEXTURE_ROOT;
            string[] textures = Directory.GetFiles(root);
            foreach (string texture in textures)
            {
                string assetName = Path.GetFileNameWithoutExtension(texture);
                BaseGame.AssetManager.LoadTexture(assetName);
            }
        }

        private void load_sprites()
        {
            string root = BaseGame.AssetManager.SPRITES_ROOT;
            string[] sprites = Directory.GetFiles(root);
            foreach (string sprite in sprites)
            {
                string assetName = Path.GetFileNameWithoutExtension(sprite);
                BaseGame.AssetManager.LoadAnimatedSprite(assetName);
            }
        }

        private void load_models()
        {
            string root = BaseGame.AssetManager.MODEL_ROOT;
            string[] models = Directory.GetFiles(root);
            foreach (string model in models)
            {
                string assetName = System.IO.Path.GetFileNameWithoutExtension(model);
                BaseGame.AssetManager.LoadModel(assetName);
            }
        }

        /// <summary>
        /// Unlike the other loaders, this keys levels by file name with its extension, the form
        /// used in NextLevel and levelMusic.
        /// </summary>
        private void load_levels()
        {
            levels =
                new Dictionary<string, Level>();
            string root = Path.Combine(BaseGame.AssetManager.Content.
                RootDirectory, "Levels");
            string[] levelNames = Directory.GetFiles(root);
            
            foreach (string levelName in levelNames)
            {
                string filename = Path.GetFileName(levelName);
                Level level = new Level();
                level.LoadFromAssets(filename);
                levels.Add(filename, level);
            }
        }

        /// <summary>
        /// Called from LoadContent on the main thread, so sounds are ready before the loader thread
        /// starts.
        /// </summary>
        private void load_sound()
        {
            string[] sfx = Directory.GetFiles(BaseGame.AssetManager.SFX_ROOT);
            for (int i = 0; i < sfx.Length; i++)
            {
                BaseGame.AssetManager.LoadSound(Path.GetFileNameWithoutExtension(sfx[i]));
            }
        }

        private void background_load()
        {

        }

        /// <summary>
        /// Holds 48 entries, variants a to d of levels 01 to 12. Levels 01–04 use Mission1, 05–08
        /// use Mission2 and 09–12 use Mission3. Any level file missing here has no song to launch
        /// with.
        /// </summary>
        private void setup_songs()
        {
            levelMusic = new Dictionary<string, string>();
            levelMusic.Add("LEVEL01a.level", "Mission1");
            levelMusic.Add("LEVEL01b.level", "Mission1");
            levelMusic.Add("LEVEL01c.level", "Mission1");
            levelMusic.Add("LEVEL01d.level", "Mission1");
            levelMusic.Add("LEVEL02a.level", "Mission1");
            levelMusic.Add("LEVEL02b.level", "Mission1");
            levelMusic.Add("LEVEL02c.level", "Mission1");
            levelMusic.Add("LEVEL02d.level", "Mission1");
            levelMusic.Add("LEVEL03a.level", "Mission1");
            levelMusic.Add("LEVEL03b.level", "Mission1");
            levelMusic.Add("LEVEL03c.level", "Mission1");
            levelMusic.Add("LEVEL03d.level", "Mission1");
            levelMusic.Add("LEVEL04a.level", "Mission1");
            levelMusic.Add("LEVEL04b.level", "Mission1");
            levelMusic.Add("LEVEL04c.level", "Mission1");
            levelMusic.Add("LEVEL04d.level", "Mission1");
            levelMusic.Add("LEVEL05a.level", "Mission2");
            levelMusic.Add("LEVEL05b.level", "Mission2");
            levelMusic.Add("LEVEL05c.level", "Mission2");
            levelMusic.Add("LEVEL05d.level", "Mission2");
            levelMusic.Add("LEVEL06a.level", "Mission2");
            levelMusic.Add("LEVEL06b.level", "Mission2");
            levelMusic.Add("LEVEL06c.level", "Mission2");
            levelMusic.Add("LEVEL06d.level", "Mission2");
            levelMusic.Add("LEVEL07a.level", "Mission2");
            levelMusic.Add("LEVEL07b.level", "Mission2");
            levelMusic.Add("LEVEL07c.level", "Mission2");
            levelMusic.Add("LEVEL07d.level", "Mission2");
            levelMusic.Add("LEVEL08a.level", "Mission2");
            levelMusic.Add("LEVEL08b.level", "Mission2");
            levelMusic.Add("LEVEL08c.level", "Mission2");
            levelMusic.Add("LEVEL08d.level", "Mission2");
            levelMusic.Add("LEVEL09a.level", "Mission3");
            levelMusic.Add("LEVEL09b.level", "Mission3");
            levelMusic.Add("LEVEL09c.level", "Mission3");
            levelMusic.Add("LEVEL09d.level", "Mission3");
            levelMusic.Add("LEVEL10a.level", "Mission3");
            levelMusic.Add("LEVEL10b.level", "Mission3");
            levelMusic.Add("LEVEL10c.level", "Mission3");
            levelMusic.Add("LEVEL10d.level", "Mission3");
            levelMusic.Add("LEVEL11a.level", "Mission3");
            levelMusic.Add("LEVEL11b.level", "Mission3");
            levelMusic.Add("LEVEL11c.level", "Mission3");
            levelMusic.Add("LEVEL11d.level", "Mission3");
            levelMusic.Add("LEVEL12a.level", "Mission3");
            levelMusic.Add("LEVEL12b.level", "Mission3");
            levelMusic.Add("LEVEL12c.level", "Mission3");
            levelMusic.Add("LEVEL12d.level", "Mission3");
        }

        /// <summary>
        /// Runs on LoadScreen's "Asset Loader" thread after a one-second pause, and LoadScreen
        /// shows its prompt only once this returns. Global.Init and StageSelect.StaticInit come
        /// last, after the assets, effects and song table are in place. GC.Collect then forces a
        /// full collection once loading is done.
        /// </summary>
        public void DoLoad()
        {
            Thread.Sleep(1000);
            load_models();
            load_levels();
            load_sprites();
            load_textures();
            BaseGame.EffectsManager = new EffectsManager();
            BaseGame.EffectsManager.Initialize();

            setup_songs();
            BaseGame.AssetManager.LoadVideo("titleScreen");

            Global.Init();
            StageSelect.StaticInit();

            GC.Collect();
        }

        /// <summary>
        /// The storage-setup state is pushed after the load screen, so it sits on top and is the
        /// active state first. The load screen's loader thread starts once it is reached.
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();
            LoadScreen loadScreen = new LoadScreen("loadA", this);
            loadScreen.Initialize();
            GameStateManager.Push(loadScreen);
            SetupStorageDevice setupStorageDevice = new SetupStorageDevice();
            setupStorageDevice.Initialize();
            GameStateManager.Push(setupStorageDevice);

            load_sound();
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (InputManager.DidButtonGoDown(Buttons.Start))
            {
                // Pause opens over any state that is not a Menu, and also over Intro; over any
                // other Menu, Start does nothing here.
                if (!(GameStateManager.Peek() is Menu) || GameStateManager.Peek() is Intro)
                {
                    Menu pause = new PauseScreen();
                    pause.Initialize();
                    GameStateManager.Push(pause);
                }
            }
            else if (InputManager.DidButtonGoDown(Buttons.Y))
            {
                // Because this is an else-if, Y is ignored on a frame when Start also went down.
                // Over a Nodification it opens an ActionPopUp for that state's current node type.
                if (GameStateManager.Peek() is Nodification)
                {
                    Nodification peek = GameStateManager.Peek() as Nodification;

                    Menu actionPopUp = new ActionPopUp(peek.CurrentNodeType);
                    actionPopUp.Initialize();
                    GameStateManager.Push(actionPopUp);
                }
            }

            if (Quit)
            {
                this.Exit();
            }
        }

        /// <summary>
        /// The name must be one setup_songs added, because the Dictionary indexer throws
        /// KeyNotFoundException for unknown keys.
        /// </summary>
        public static string WhichSong(string level)
        {
            return levelMusic[level];
        }
    }
}
