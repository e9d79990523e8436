/*
 * Holds one scene's objects and drives them. QuickInsert sorts each object into the drawable and
 * updateable lists by the interfaces it implements and adds it to the master list; QuickRemove
 * undoes that. Update advances the scene's event manager and sprite player and then every
 * updateable, while Draw and DrawTransparent walk the drawables in insertion order. Subclasses
 * override the insert and remove hooks to keep other systems such as physics in step, and assign
 * the managers through the protected setters.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Solroto.Base;
using Solroto.Graphics;
using Solroto.Gamestates;
using Solroto.Physics;

namespace Solroto.Gameplay {
    public abstract class GameState:IDisposable,ISpritePlayer {
        /// <summary>
        /// The fade step subclasses add each update; a full fade takes about 67 updates, since
        /// 0.015 × 67 ≈ 1.005.
        /// </summary>
        protected const float DEFAULT_FADE_RATE = 0.015f;

        /// <summary>
        /// Pauses only the event manager; the sprite player and objects still update.
        /// </summary>
        public bool Freeze;

        protected List<IUpdateable> updateableList = new List<IUpdateable>();

        protected List<IDrawable> drawableList = new List<IDrawable>();

        /// <summary>
        /// Master list of every inserted object; Objects returns this same list, not a copy.
        /// </summary>
        protected List<IGameObject> things = new List<IGameObject>();

        private EventManager eventManager;

        private SpriteManager spriteManager;

        private AnimatedSpritePlayer spritePlayer;

        public virtual void Initialize() {

        }

        public virtual void Shutdown() {
            Dispose();
        }

        public AnimatedSpritePlayer SpritePlayer {
            get { return spritePlayer; }
            protected set { spritePlayer = value; }
        }

        /// <summary>
        /// The game-wide effects, shared with all states rather than owned by this one.
        /// </summary>
        public EffectsManager EffectsManager {
            get { return BaseGame.EffectsManager; }
        }

        public EventManager EventManager {
            get { return eventManager; }
            protected set { eventManager = value; }
        }

        public SpriteManager SpriteManager {
            get { return spriteManager; }
            protected set { spriteManager = value; }
        }

        

        public virtual void Dispose() {
            // Objects that don't implement IDisposable are just dropped from the list.
            foreach (var thing in things) {
                IDisposable dispose = thing as IDisposable;
                if (dispose != null)
                    dispose.Dispose();
            }
            things.Clear();
        }

        ~GameState() {
            Dispose();
        }

        public virtual void Update(GameTime gameTime) {
            if (eventManager != null) {
                if (!Freeze)
                    eventManager.Update(gameTime.ElapsedGameTime);
            }
            if (spritePlayer != null)
                spritePlayer.Update(gameTime);
            // When the flag is off, only the global player updates, so the rest of the scene
            // stands still.
            if (Global.ReallyUpdateTimer) {
                // Indexed loops tolerate objects added during the pass; the new ones update in the
                // same frame. When the slot no longer holds thing, one at or before it was removed,
                // and the next object has moved down into it.
                for (int c = 0; c < updateableList.Count; c++) {
                    IUpdateable thing = updateableList[c];
                    thing.Update(gameTime);
                    if (c < updateableList.Count && updateableList[c] != thing)
                        c--;
                }
            } else
                if (Global.Player != null)
                    Global.Player.Update(gameTime);
        }

        public void RemoveObjects<T>() where T:class {
            // Walks backwards so that removing an entry doesn't shift the entries not yet visited
            // and skip one.
            for (int c = things.Count - 1; c >= 0; c--)
                if (things[c] is T)
                    QuickRemove(things[c]);
        }

        /// <summary>
        /// Returns a read-only snapshot: objects inserted or removed later don't change it.
        /// </summary>
        public IList<T> GatherObjects<T>() where T : class {
            List<T> newList = new List<T>();
            for (int c = 0; c < things.Count; c++)
                if(things[c] as T != null)
                    newList.Add(things[c] as T);
            return newList.AsReadOnly();
        }

        public virtual void DrawTransparent(GameTime gameTime) {
            for (int c = 0; c < drawableList.Count; c++) {
                IDrawable thing = drawableList[c];
                thing.DrawTransparent(gameTime);
            }
        }

        public virtual void Draw(GameTime gameTime) {
            for (int c = 0; c < drawableList.Count; c++) {
                IDrawable thing = drawableList[c];
                thing.Draw(gameTime);
            }
        }

        protected void DrawSprites() {
            spriteManager.DrawSprites();
        }

        /// <summary>
        /// List.Remove drops only the first occurrence, and the object's GameState link is left as
        /// it is.
        /// </summary>
        public virtual void QuickRemove(IGameObject thing) {
            IDrawable drawable = thing as IDrawable;
            if (drawable != null)
                drawableList.Remove(drawable);
            IUpdateable updateable = thing as IUpdateable;
            if (updateable != null)
                updateableList.Remove(updateable);
            things.Remove(thing);
        }

        public virtual void RemoveUpdateable(IUpdateable thing) {
            updateableList.Remove(thing);
        }

        public virtual void RemoveDrawable(IDrawable thing) {
            drawableList.Remove(thing);
        }

        /// <summary>
        /// Does nothing here; states with collision systems override it.
        /// </summary>
        public virtual void RemoveCollidable(ICollidable thing) {

        }

        public virtual void InsertRange<T>(IEnumerable<T> things) where T:IGameObject {
            foreach (T thing in things)
                QuickInsert(thing);
        }

        /// <summary>
        /// There is no duplicate check: an object inserted twice updates and draws twice per frame.
        /// </summary>
        public virtual void QuickInsert(IGameObject thing) {
            IDrawable drawable = thing as IDrawable;
            if (drawable != null)
                drawableList.Add(drawable);
            IUpdateable updateable = thing as IUpdateable;
            if (updateable != null)
                updateableList.Add(updateable);
            things.Add(thing);
            // Each object is given its owning state, which it then uses to insert or remove other
            // objects, as Bomber and WindNode do.
            thing.GameState = this;
        }

        public IList<IGameObject> Objects {
            get { return things;}
        }
    }
}
