/*
 * Shows a warning message box through the Guide saying saving and loading won't work, then leaves
 * this state once it is dismissed. OnGuideReady starts the box and returns its wait handle, and
 * OnGuideFinished, which needs the _asyncResult stored there, closes it.
 */
using System;
using Solroto.Gamestates;
using Microsoft.Xna.Framework.GamerServices;
using System.Threading;

namespace Solroto.Gameplay
{
  /// <summary>
  /// No storage device connected, or the one connected has insufficient space.
  /// </summary>
  public class NoStorageDevice : GuideState
  {
    IAsyncResult _asyncResult;
    
    protected override WaitHandle OnGuideReady()
    {
      _asyncResult = Guide.BeginShowMessageBox(
        "Storage Device Error",                             // title
        "There was a problem accessing the storage device, you will not be able to save or load your game.",    // body text                
        new string [] {"OK"},                               // buttons
        0,                                                  // focus
        MessageBoxIcon.Warning,                             // style
        null,                                               // callback
        null);                                              // state
      
      return _asyncResult.AsyncWaitHandle;
    }

    protected override void OnGuideFinished()
    {
      // Completes the asynchronous call begun in OnGuideReady, so it must get that same result
      // object before Exit runs.
      Guide.EndShowMessageBox(_asyncResult);     
      Exit();
    }
  }
}
