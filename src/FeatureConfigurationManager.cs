/*
 * Static entry point that holds the current service mode, a shared mode-based ConfigDirectory, and
 * license information built from feature descriptors for that mode. Setting Mode moves the
 * directory, which raises ConfigPathChanged for subscribers, and rebuilds the feature information.
 * ImportFile copies a license file into the configuration directory and then refreshes the license
 * providers.
 */
using System;
using System.IO;
using Agilent.B1500.License.ServiceInterface;

namespace Agilent.B1500.License {
    internal class FeatureConfigurationManager {

        private const string featureFile = "FeatureSet";

        public static ConfigDirectory Directory {
            get { return directory; }
        }
        public static IFeatureDescriptorSet Features {
            // UpdateFeatures runs on every read of this property.
            get { return info.UpdateFeatures(); }
        }

        public static LicenseServiceMode Mode {
            get {
                return mode;
            }
            set {
                // Re-setting the current mode changes nothing and raises no event.
                if( mode == value ) return;
                directory.Mode = mode = value;
                info = new LicenseInformation(RetrieveFeatures(mode));
                return;
            }
        }

        public static void ImportFile(string filepath) {
            if (filepath == null) {
                throw new ArgumentNullException();
            }
            if (!System.IO.Directory.Exists(directory.ConfigPath)) {
                System.IO.Directory.CreateDirectory(directory.ConfigPath);
            }
            string outputPath = Path.Combine(directory.ConfigPath, Path.GetFileName(filepath));
            // Overwrite is false, so File.Copy throws when a file of that name already exists, and
            // the refresh is then skipped.
            File.Copy(filepath, outputPath, false);
            new LicenseControlProviderSet().Refresh();
        }

        /// <summary>
        /// Static initializers run in textual order. mode must stay above directory and info, which
        /// read it; otherwise they would see the enum's default value.
        /// </summary>
        private static LicenseServiceMode mode = LicenseServiceMode.B1500A;
        private static readonly ConfigDirectory directory = new ConfigDirectory(mode);
        private static LicenseInformation info = new LicenseInformation(RetrieveFeatures(mode));

        private static FeatureDescriptorSet RetrieveFeatures(LicenseServiceMode mode) {
            FeatureDescriptorSet set = new FeatureDescriptorSet();
            foreach (string abstractName in AbstractFeatureName.Enumerate()) {
                try {
                    string id = AbstractFeatureMap.GetFeatureName(mode, abstractName);
                    string model = AbstractFeatureMap.GetModel(id);
                    string description = AbstractFeatureMap.GetDescription(id);
                    set.Add(new FeatureDescriptor(id, model, description));
                }
                catch (ArgumentException) {}
            }
            return set;
        }
    }
}
