// A plain stand-in for the EasyStorage save library, written from its callers in this game.
// The save device is a folder named after the container, under RootFolder (default: the per-user
// local data folder, ~/.local/share on Linux). On a PC the folder counts as selected once prompted.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage {
    public delegate void FileAction(Stream stream);

    public interface ISaveDevice {
        bool FileExists(string name);
        bool Load(string name, FileAction action);
        bool Save(string name, FileAction action);
        bool Delete(string name);
    }

    public enum SaveDeviceEventResponse { Nothing, Force }

    public class SaveDeviceEventArgs : EventArgs {
        public SaveDeviceEventResponse Response { get; set; }
        public PlayerIndex? PlayerToPrompt { get; set; }
    }

    public class SharedSaveDevice : GameComponent, ISaveDevice {
        // Where container folders go; null means the per-user local data folder. Tests may point it elsewhere.
        public static string RootFolder { get; set; }

        private readonly string folder;
        private readonly object file_lock = new object();
        private bool prompt;

        // EasyStorage's component is created without a game; MonoGame's GameComponent accepts that.
        public SharedSaveDevice(string containerName) : base(null) {
            string root = RootFolder ?? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            folder = Path.Combine(root, containerName);
        }

        public event EventHandler DeviceSelected;
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
#pragma warning disable 67 // a folder on this PC is never disconnected
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
#pragma warning restore 67

        // The device is chosen on the next Update.
        public void PromptForDevice() {
            prompt = true;
        }

        public override void Update(GameTime gameTime) {
            if (!prompt) return;
            prompt = false;
            try {
                Directory.CreateDirectory(folder);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
                // The folder can't be used: as if the player canceled the selector.
                SaveDeviceEventArgs args = new SaveDeviceEventArgs();
                DeviceSelectorCanceled?.Invoke(this, args);
                prompt = args.Response != SaveDeviceEventResponse.Nothing;
                return;
            }
            DeviceSelected?.Invoke(this, EventArgs.Empty);
        }

        public bool FileExists(string name) {
            return File.Exists(Path.Combine(folder, name));
        }

        public bool Load(string name, FileAction action) {
            lock (file_lock) {
                try {
                    using (FileStream stream = File.OpenRead(Path.Combine(folder, name))) {
                        action(stream);
                    }
                    return true;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
                    return false;
                }
            }
        }

        // Writes a temporary file, then moves it over the old one, so a half-written file never replaces a good one.
        public bool Save(string name, FileAction action) {
            string path = Path.Combine(folder, name);
            lock (file_lock) {
                try {
                    Directory.CreateDirectory(folder);
                    using (FileStream stream = File.Create(path + ".tmp")) {
                        action(stream);
                    }
                    File.Move(path + ".tmp", path, true);
                    return true;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
                    return false;
                }
            }
        }

        public bool Delete(string name) {
            string path = Path.Combine(folder, name);
            lock (file_lock) {
                try {
                    if (!File.Exists(path)) return false;
                    File.Delete(path);
                    return true;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
                    return false;
                }
            }
        }
    }
}
