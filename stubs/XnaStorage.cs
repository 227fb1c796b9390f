// Stands in for XNA 4.0's Microsoft.Xna.Framework.Storage (StorageDevice, StorageContainer), which
// MonoGame doesn't have: only the members the game calls. There is no device to choose, so every
// Begin call completes at once (calling its callback before it returns) and passes its state on.
// A container is a folder, named after it, under StorageDevice.RootPath (the user's data folder
// unless a test sets another); the "\" in the game's paths is a folder separator.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        public static string RootPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "CircuitGame");

        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return StorageResult.Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((StorageResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return StorageResult.Complete(new StorageContainer(Path.Combine(RootPath, displayName)), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((StorageResult)result).Value;
        }

        private sealed class StorageResult : IAsyncResult
        {
            public object Value;
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }

            public static IAsyncResult Complete(object value, AsyncCallback callback, object state)
            {
                StorageResult result = new StorageResult { Value = value, AsyncState = state };
                if (callback != null)
                {
                    callback(result);
                }
                return result;
            }
        }
    }

    public sealed class StorageContainer
    {
        private readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        private string FullPath(string path)
        {
            return Path.Combine(folder, path.Replace('\\', Path.DirectorySeparatorChar));
        }

        public bool DirectoryExists(string directory) { return Directory.Exists(FullPath(directory)); }
        public void CreateDirectory(string directory) { Directory.CreateDirectory(FullPath(directory)); }
        public bool FileExists(string file) { return File.Exists(FullPath(file)); }
        public Stream CreateFile(string file) { return File.Create(FullPath(file)); }
        public Stream OpenFile(string file, FileMode fileMode) { return File.Open(FullPath(file), fileMode); }
        public void DeleteFile(string file) { File.Delete(FullPath(file)); }
    }
}
