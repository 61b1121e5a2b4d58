/*
 * Holds the directory where license files are read and raises ConfigPathChanged when that
 * directory moves. An instance built from a mode derives the path as a root directory plus
 * "Features", and re-derives it and raises the event each time Mode is set. An instance built from
 * an explicit path ignores Mode. For B1500A the root is D:\Agilent\EasyEXPERT when that directory
 * exists, and otherwise the common configuration directory; Desktop always uses the common
 * directory.
 */
using System;
using System.IO;
using Agilent.B1500.InterOpModels;

namespace Agilent.B1500.License {

    internal class ConfigDirectory {
    
        private string configPath;
        private EventHandler configPathChanged;
        private bool useDefaultPath;
        public ConfigDirectory(LicenseServiceMode mode)
            : this(GetDefaultPath(mode)) {
            // Must come after the chained constructor, which has already set useDefaultPath to
            // false.
            useDefaultPath = true;
        }
        public ConfigDirectory(string configPath) {
            this.configPath = Verify.NotEmptyString(configPath);
            // A no-op handler keeps the delegate non-null, so the Mode setter can invoke it with
            // no subscribers.
            configPathChanged = new EventHandler(Fallback);
            useDefaultPath = false;
        }
        public string ConfigPath {
            get { return configPath; }
        }
        public LicenseServiceMode Mode {
            // The event is raised even when the new mode yields the same path as before.
            set {
                if (useDefaultPath) {
                    configPath = GetDefaultPath(value);
                    configPathChanged(this, EventArgs.Empty);
                }
            }
        }
        public event EventHandler ConfigPathChanged {
            add { configPathChanged += value; }
            remove { configPathChanged -= value; }
        }
        private void Fallback(object sender, EventArgs e) {}
        private static string GetDefaultPath(LicenseServiceMode mode) {
            return Path.Combine(GetStaRootDirectory(mode), "Features");
        }
        private static string GetStaRootDirectory(LicenseServiceMode mode) {
            switch (mode) {
            case LicenseServiceMode.B1500A:
                string driveLetter                      = "D";
                // On Windows this builds "D:\", which Path.Combine then extends to
                // D:\Agilent\EasyEXPERT.
                string rootDirectory                    = driveLetter + Path.VolumeSeparatorChar + Path.DirectorySeparatorChar;
                string candidates                       = Path.Combine(rootDirectory, Path.Combine("Agilent","EasyEXPERT"));

                //use D: drive if EasyEXPERT is installed in D:\Agilent\EasyEXPERT, else use the common configuration directory
                if (!Directory.Exists(candidates)) {
                    return UserConfigurationDirectory.GetCommonConfigDirectory();
                }
                else {
                    return candidates;
                }

            case LicenseServiceMode.Desktop:
                return UserConfigurationDirectory.GetCommonConfigDirectory();
            default:
                // Only reached for enum values other than B1500A and Desktop.
                throw new InvalidOperationException("This LicenseServiceMode is not supported.");
            }
        }

    }
}
