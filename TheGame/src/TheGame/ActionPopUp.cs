/*
 * Shows a help pop-up for the node type being placed and lets the shoulder buttons cycle through
 * the types. popups holds ten textures: node type t maps to index t + 1, and index 0 is shown once
 * the node limit is reached. HandleInput reaches the Nodification state beneath, advances its node
 * type in step with the pop-up, and B closes the pop-up through Menu.Exit.
 */
using System;
using System.Linq;
using Solroto;
using Solroto.Gameplay;
using Solroto.Base;
using Microsoft.Xna.Framework.Input;
using Solroto.Graphics;
using Solroto.Gamestates;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
namespace TheGame
{
    public class ActionPopUp : Menu
    {
		private static string[] popups = new string[10];
        private int current;
		
		static ActionPopUp()
		{
			popups[0] = "helpPopUp_01";
            popups[1] = "helpPopUp_02";
            popups[2] = "helpPopUp_03";
            popups[3] = "helpPopUp_04";
            popups[4] = "helpPopUp_05";
            popups[5] = "helpPopUp_06";
            popups[6] = "helpPopUp_07";
            popups[7] = "helpPopUp_08";
            popups[8] = "helpPopUp_09";
            popups[9] = "helpPopUp_10";
		}
		
        /// <summary>
        /// Starts fully visible in Normal, so no fade-in runs. current stores the popups index, not
        /// the node type.
        /// </summary>
        public ActionPopUp(NodeType type)
            : base(popups[(int)type+1])
        {
            fadePercent = 1;
            State = MenuState.Normal;
			current = (int)type + 1;
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            base.DoUpdate(gameTime);
        }

        public override void Initialize()
        {
            base.Initialize();

            SpriteManager = new SpriteManager(BaseGame.GraphicsManager.SpriteBatch);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            SpriteManager.DrawSprites();
        }

        protected override void HandleInput(InputManager input)
        {
            // Popping, peeking and pushing back lets the pop-up read the state directly beneath it
            // while staying on top.
            BaseGame.GameStateManager.Pop();
            Solroto.Gameplay.Nodification nodif= BaseGame.GameStateManager.Peek() as Solroto.Gameplay.Nodification;
            BaseGame.GameStateManager.Push(this);
			
			
            if (input.DidButtonGoDown(Buttons.RightShoulder))
            {
				int index = -1;
				// At the node limit, only the limit pop-up at index 0 is shown; the node type and
				// current stay unchanged.
				if (nodif.nodeCount == Solroto.Gamestates.Global.CurrentScene.NodeLimit )
				{
					index = 0;
					
				}
				else{

				// nextNode is the node type, current - 1. It steps forward until a type in
				// AllowedNodes is found. Example: current 3 (type 2) with type 3 disallowed and
				// type 4 allowed ends at index 5.
				int nextNode = current - 1;
				
				nodif.advance_node_type(1);
				
				
					do {
						//resetting by %9 (cause theres 9 options to be picked from.)
						nextNode = ( nextNode+ 1 ) % 9;
					} while (!(Solroto.Gamestates.Global.CurrentScene.AllowedNodes.Contains((Solroto.Gameplay.NodeType)nextNode)));
					
					index = current = nextNode+1;// constant -1, same as the reset on the top of the loop.
				}
				
				SetBackground(popups[index]);
                return;
            }
            else if (input.DidButtonGoDown(Buttons.LeftShoulder))
            {
                int index = -1;
				if (nodif.nodeCount == Solroto.Gamestates.Global.CurrentScene.NodeLimit )
				{
					index = 0;

				}else{
				
				nodif.advance_node_type(-1);
				int nextNode = current - 1;
				
					do {
					
						// Adding 9 before the modulo makes a step back from type 0 land on 8
						// rather than -1.
						nextNode = ( nextNode - 1 + 9) % 9;
					} while (!(Solroto.Gamestates.Global.CurrentScene.AllowedNodes.Contains((Solroto.Gameplay.NodeType)nextNode)));
					index = current = nextNode + 1;// constant -1, same as the reset on the top of the loop. 
				}
				SetBackground(popups[index]);
                return;
            }
            else if (input.DidButtonGoDown(Buttons.B))
                Exit();
        }
    }
}
