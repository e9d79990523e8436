/*
 * Keeps a stack of game states with the top at index 0, so Push inserts at the front. The
 * constructor pushes an empty NullState, and Pop never removes the last remaining entry, so Peek,
 * Update and Draw always find an element. Update advances only the top state, while Draw renders
 * every state from the bottom up.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Solroto.Gameplay
{
    public class GameStateManager
    {
        public class NullState : GameState
        {
            public NullState()
            {

            }

            public override void Shutdown()
            {
                
            }

            public override void Draw(GameTime gameTime)
            {
                
            }

            public override void Update(GameTime gameTime)
            {
                
            }
        }

        // stack of gamestates. stack[0] is the current state, stack[1] is the menu etc.
        private List<GameState> stack;


        // game.
        private BaseGame game;


        // constructor
        public GameStateManager(BaseGame game)
        {
            this.game = game;
            stack = new List<GameState>();
            
            this.Push(new NullState());
            
            
        }


        // Push & Pop
        public void Push(GameState state)  { stack.Insert(0, state); }
        /// <summary>
        /// Pop on a one-element stack returns that element and leaves it in place, so repeated pops
        /// end up returning the NullState each time.
        /// </summary>
        public GameState Pop()           { 
                                            GameState gs = stack[0];
                                            if (stack.Count > 1)
                                            {
                                                stack.RemoveAt(0);
                                            }
                                            return gs;
                                            
        }

        public GameState Peek() { return stack[0]; }

        public void Update(GameTime gameTime)
        { 
            GameState gs = stack[0];
            gs.Update(gameTime);

        }

        public void Draw(GameTime gameTime)
        {
            // Example: after pushing a menu and then a play state, the list is [play, menu, null];
            // drawing goes null, menu, play, so the top state is drawn last, over the others.
            int top = stack.Count - 1;
            for (int i = top; i >= 0; i--)
            {
                stack[i].Draw(gameTime);
            }
        }
        
        // i.e for FMV material etc
        public void DrawEffects(GameTime gameTime)
        {
        }
    }
}
