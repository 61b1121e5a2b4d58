/*
 * Creates FLEXnetControl instances that all share one FLEXnetConfiguration built from the
 * directory's path. Subscribing to ConfigPathChanged keeps that configuration's license file in
 * step with the directory. Create returns null for names absent from FLEXnetFeatureList, so
 * callers must handle null. Refresh and GetHostId pass through to the shared configuration.
 */
using System;
using Agilent.B1500.License.ServiceInterface;

namespace Agilent.B1500.License {

    internal class FLEXnetControlProvider : ILicenseControlProvider , IHostIdProvider {
        private FLEXnetConfiguration config;
        private ConfigDirectory directory;

        public FLEXnetControlProvider(ConfigDirectory directory) {
            if (directory == null) {
                throw new ArgumentNullException();
            }
            this.config = new FLEXnetConfiguration(directory.ConfigPath);

            this.directory = directory;
            directory.ConfigPathChanged += new EventHandler(directory_ConfigPathChanged);
        }

        private void directory_ConfigPathChanged(object sender, EventArgs e) {
            // Reinitializes the open FLEXnet session only if the new path differs, through the
            // LicenseFile setter.
            config.LicenseFile = directory.ConfigPath;
        }

        public void Refresh() {
            config.Reset();
        }
        public ILicenseControl Create(string featureName) {
            if (featureName == null) {
                throw new ArgumentNullException();
            }
            if ( FLEXnetFeatureList.Contains(featureName)) {
                return new FLEXnetControl(config, featureName);
            }
            else {
                return null;
            }
        }

        public FLEXnetConfiguration Config {
            get { return this.config; }
        }

        public string GetHostId() {
            return this.config.GetHostId();
        }
    }
}
