// Stand-in for the XNA Framework 3.1 (see README): the storage device and the Guide. The device
// is a real folder on disk under the user's local data folder; each container is a folder in it.
// The Guide's storage selector yields that device (or null where the folder can't be made), and its
// message box is printed to standard output and answered with its focused button.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        private readonly string root;
        internal StorageDevice(string root) { this.root = root; }
        public bool IsConnected { get { return Directory.Exists(root); } }
        public StorageContainer OpenContainer(string titleName)
        {
            string path = System.IO.Path.Combine(root, titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path) { Path = path; }
        public string Path { get; private set; }
        public void Dispose() { }
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    using Microsoft.Xna.Framework.Storage;

    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        private class Finished : IAsyncResult
        {
            internal Finished(object state, object result) { AsyncState = state; Result = result; }
            internal readonly object Result;
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }

        /// <summary>
        /// Always false in this stub, unlike XNA, where it is true while a Guide screen is showing.
        /// </summary>
        public static bool IsVisible { get { return false; } }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            StorageDevice device = null;
            try
            {
                string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                    Environment.SpecialFolderOption.DoNotVerify), "XnaStorage");
                Directory.CreateDirectory(root);
                device = new StorageDevice(root);
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is UnauthorizedAccessException || e is ArgumentException))
                    throw;
            }
            return complete(callback, new Finished(state, device));
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((Finished)result).Result;
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, string[] buttons, int focusButton,
            MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.Out.WriteLine("message box: " + title + ": " + text + " [" + string.Join("] [", buttons) + "] -> " + buttons[focusButton]);
            return complete(callback, new Finished(state, (int?)focusButton));
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)((Finished)result).Result;
        }

        /// <summary>
        /// Runs the callback before Begin returns, so every call completes at once. In XNA the
        /// selector and message box finish later, once the user has answered.
        /// </summary>
        private static IAsyncResult complete(AsyncCallback callback, IAsyncResult result)
        {
            if (callback != null)
                callback(result);
            return result;
        }
    }
}
