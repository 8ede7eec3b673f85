// Stand-in for XNA's Microsoft.Xna.Framework.Storage, which MonoGame lacks: only the members the
// game calls. A container is a folder under the user's local data folder, one per container
// name; every Begin... call completes at once and calls its callback once.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        /// <summary>
        /// In this stub the device always reports itself connected, whereas XNA reports false once
        /// the storage device has been removed.
        /// </summary>
        public bool IsConnected { get { return true; } }

        /// <summary>
        /// No device selector is ever shown here: a new device is returned and the callback is
        /// called before this returns.
        /// </summary>
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return done(new StorageDevice(), callback);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return done(new StorageContainer(displayName), callback);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return ((Task<StorageContainer>)result).Result;
        }

        private static IAsyncResult done<T>(T value, AsyncCallback callback)
        {
            Task<T> result = Task.FromResult(value);
            if (callback != null) { callback(result); }
            return result;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        private readonly string m_cFolder;

        internal StorageContainer(string displayName)
        {
            m_cFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SavedGames", displayName);
            Directory.CreateDirectory(m_cFolder);
        }

        public bool FileExists(string file) { return File.Exists(Path.Combine(m_cFolder, file)); }
        public void DeleteFile(string file) { File.Delete(Path.Combine(m_cFolder, file)); }
        public Stream CreateFile(string file) { return File.Create(Path.Combine(m_cFolder, file)); }
        public Stream OpenFile(string file, FileMode mode) { return File.Open(Path.Combine(m_cFolder, file), mode); }
        public void Dispose() { }
    }
}
