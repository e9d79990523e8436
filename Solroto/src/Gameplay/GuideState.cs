using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Solroto.Gameplay
{
    /// <summary>
    /// A state that shows part of the Guide: once the Guide is free it calls OnGuideReady, then
    /// OnGuideFinished when the handle that returned is signalled.
    /// </summary>
    public abstract class GuideState : GameState
    {
        private WaitHandle handle;
        private bool finished;

        protected abstract WaitHandle OnGuideReady();

        protected abstract void OnGuideFinished();

        public override void Update(GameTime gameTime)
        {
            if (handle == null)
            {
                if (!Guide.IsVisible)
                    handle = OnGuideReady();
            }
            else if (!finished && handle.WaitOne(0))
            {
                finished = true;
                OnGuideFinished();
            }
        }

        /// <summary>
        /// Pops this state, which must be on top.
        /// </summary>
        protected void Exit()
        {
            BaseGame.GameStateManager.Pop();
            Shutdown();
        }
    }
}
