using System;

using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

using Solroto;


namespace Solroto.Gameplay
{
    /// <summary>
    /// A game state that will attempt to determine the storage device
    /// for a top-down looking XNA game
    /// </summary>
    public class SetupStorageDevice : GuideState
    {
        private IAsyncResult _asyncResult;

        /// <summary>
        /// See comments in base.
        /// </summary>
        protected override System.Threading.WaitHandle OnGuideReady()
        {
            // No player index or callback is given. Completion is signalled through the returned
            // wait handle.
            _asyncResult = Guide.BeginShowStorageDeviceSelector(null, null);
            return _asyncResult.AsyncWaitHandle;
        }

        /// <summary>
        /// See comments in base.
        /// </summary>
        protected override void OnGuideFinished()
        {
            // A null result, such as when the selector is cancelled, sets NoDevice so that
            // ScoreManager will not push the error state a second time.
            ScoreManager.StorageDevice = Guide.EndShowStorageDeviceSelector(_asyncResult);

            Exit();

            if (ScoreManager.StorageDevice == null)
            {
                ScoreManager.NoDevice = true;

                BaseGame.PushState<NoStorageDevice>();
            }
        }
    }
}
