// Replacement for the EasyStorage library (not served by any registry): only the members the game
// calls. A device is a folder under the user's data folder, a container is a sub-folder of it and
// files are real files.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public delegate void FileAction(Stream stream);

    public enum SaveDeviceEventResponse
    {
        Prompt,
        Handled
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }
    }

    public abstract class SaveDevice : GameComponent
    {
        bool promptPending;

        protected SaveDevice()
            : base(null)
        {
        }

        public event EventHandler<EventArgs> DeviceSelected;
        public event EventHandler<EventArgs> DeviceReselectPromptClosed;
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;

        /// <summary>The folder that holds every container of this device.</summary>
        public static string RootFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ProjectCrimsonNinja");

        public bool IsReady { get; private set; }

        /// <summary>Selects the device on the next Update, then raises DeviceSelected.</summary>
        public void PromptForDevice()
        {
            promptPending = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (promptPending)
            {
                promptPending = false;
                Directory.CreateDirectory(RootFolder);
                IsReady = true;
                if (DeviceSelected != null)
                {
                    DeviceSelected(this, EventArgs.Empty);
                }
            }
        }

        public void Save(string containerName, string fileName, FileAction saveAction)
        {
            string path = FilePath(containerName, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
            {
                saveAction(stream);
            }
        }

        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            using (FileStream stream = File.OpenRead(FilePath(containerName, fileName)))
            {
                loadAction(stream);
            }
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(FilePath(containerName, fileName));
        }

        string FilePath(string containerName, string fileName)
        {
            return Path.Combine(RootFolder, containerName, fileName);
        }
    }

    /// <summary>The one device that every player shares.</summary>
    public class SharedSaveDevice : SaveDevice
    {
    }
}
