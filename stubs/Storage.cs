/*
 * Stand-in for XNA's Microsoft.Xna.Framework.Storage, which MonoGame does not serve. The device
 * selector completes at once with a connected device; a container is a folder named after it
 * under the user's local application data folder, and its files are real files there.
 */
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    class CompletedResult : IAsyncResult
    {
        ManualResetEvent waitHandle = new ManualResetEvent(true);

        public CompletedResult(object state, object value)
        {
            AsyncState = state;
            Value = value;
        }

        public object Value { get; private set; }
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return waitHandle; } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
    }

    public class StorageDevice
    {
        public bool IsConnected { get { return true; } }

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), displayName);
            return Complete(new StorageContainer(folder), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedResult)result).Value;
        }

        static IAsyncResult Complete(object value, AsyncCallback callback, object state)
        {
            CompletedResult result = new CompletedResult(state, value);
            // The callback runs at once on the calling thread, before Begin returns, whereas XNA
            // completes these calls asynchronously.
            if (callback != null)
                callback(result);
            return result;
        }
    }

    public class StorageContainer : IDisposable
    {
        string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(folder, file));
        }

        public Stream OpenFile(string file, FileMode mode, FileAccess access)
        {
            return File.Open(Path.Combine(folder, file), mode, access);
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(folder, file));
        }

        /// <summary>
        /// Disposing does nothing here because files are written straight to the folder, while
        /// XNA's container commits its changes when it is disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
