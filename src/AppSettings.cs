using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Bounce
{
    /// <summary>
    /// Demonstrates the usage of IsolatedStorageFile to store and retrieve
    /// some simple settings from the current user store.
    /// </summary>
    public class AppSettings
    {
        /// <summary>
        /// Name of the settings file inside the per-user isolated store; Save and Load must use the
        /// same name.
        /// </summary>
        private static string filename = "appsettings.xml";

        // Your game settings - add your own here
        public int highestLevel;

        /// <summary>
        /// Public fields are what XmlSerializer writes and reads, so anything to be persisted has
        /// to stay public.
        /// </summary>
        public List<string> highscores;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; these values are the defaults
        /// when no file exists yet.
        /// </summary>
        public AppSettings()
        {
            highscores = new List<string>();

            highestLevel = 0;
        }

        /// <summary>
        /// Resets only the high scores; highestLevel is left as it is.
        /// </summary>
        public void Clear()
        {
            highscores = new List<string>();
        }

        /// <summary>
        /// Save the settings to the user isolated storage.
        /// </summary>
        public void Save()
        {
            var storageFile = GetMachineStoreAsAppropriateForCurrentPlatform();
            // CreateFile replaces any existing file, so each save rewrites the whole settings
            // document.
            using var settingsStream = storageFile.CreateFile(filename);

            var serializer = new XmlSerializer(this.GetType());
            serializer.Serialize(settingsStream, this);

            settingsStream.Close();
            settingsStream.Dispose();
        }

        /// <summary>
        /// Load the user's previously saved settings, or if settings
        /// have not been saved, create a new empty Settings object.
        /// </summary>
        public static AppSettings Load()
        {
            var storageFile = GetMachineStoreAsAppropriateForCurrentPlatform();

            AppSettings settings;
            if (storageFile.FileExists(filename))
            {
                using var settingsStream = storageFile.OpenFile(filename, FileMode.Open);

                var serializer = new XmlSerializer(typeof(AppSettings));
                // Malformed XML makes Deserialize throw out of Load.
                settings = serializer.Deserialize(settingsStream) as AppSettings;

                settingsStream.Close();
                settingsStream.Dispose();
            }
            else
            {
                settings = new AppSettings();
            }
            return settings;
        }

        /// <summary>
        /// Both Save and Load go through here, so they always see the same per-user,
        /// per-application store.
        /// </summary>
        public static IsolatedStorageFile GetMachineStoreAsAppropriateForCurrentPlatform()
        {
            return IsolatedStorageFile.GetUserStoreForApplication();
        }
    }
}
