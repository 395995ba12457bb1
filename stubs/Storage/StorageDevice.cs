// Stand-in for the console's XNA Storage (memory unit / hard drive): one always-connected device
// whose containers are folders under LocalApplicationData (on Linux $XDG_DATA_HOME or ~/.local/share).
using System;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        internal StorageDevice() { }

        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(titleName);
        }
    }

    public class StorageContainer
    {
        internal StorageContainer(string titleName)
        {
            Path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), titleName);
            System.IO.Directory.CreateDirectory(Path);
        }

        // The folder that holds the title's files.
        public string Path { get; private set; }
    }
}
