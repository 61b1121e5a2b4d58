/*
 * Builds a fixed array of license-control providers once, in the static constructor, and shares it
 * across all instances. Only a FLEXnet provider is tried. If its construction throws, the array
 * stays empty: Refresh then does nothing, Create returns null and GetHostId returns the
 * not-available message. Create asks each provider in order and returns the first control that is
 * not null.
 */
using System;
using System.Collections;

using Agilent.B1500.License.ServiceInterface;

namespace Agilent.B1500.License {
    public class LicenseControlProviderSet {
        static readonly ILicenseControlProvider[] providers;

        static LicenseControlProviderSet() {
            ArrayList list = new ArrayList();

            // Any exception from the provider constructor is swallowed, so type initialization
            // never fails and the set only loses that provider.
            try {//FLEXnet ILicenseControlProvider
                list.Add(new FLEXnetControlProvider(FeatureConfigurationManager.Directory));
            } catch { }

            providers = (ILicenseControlProvider[])list.ToArray(typeof(ILicenseControlProvider));
        }


        public void Refresh() {
            foreach (ILicenseControlProvider provider in providers) {
                provider.Refresh();
            }
        }


        public ILicenseControl Create(IFeatureDescriptor descriptor) {
            if (descriptor != null) {
                foreach (ILicenseControlProvider provider in providers) {
                    ILicenseControl control = provider.Create(descriptor.Name);
                    if (control != null) { return control; }
                }
            }

            return null;
        }

        /// <summary>
        /// Get Host ID
        /// </summary>
        /// <returns>host id which will be used to request the license key</returns>
        public static String GetHostId() {
            string hostId = null;
            // The first provider that implements IHostIdProvider and returns a non-null id wins;
            // later providers are not asked.
            foreach (ILicenseControlProvider provider in providers) {
                if (provider is IHostIdProvider) {
                    hostId = (provider as IHostIdProvider).GetHostId();
                    if (hostId != null)
                        break;
                }
            }

            if (hostId != null) {
                // The code treats "ffffffff" the same as a null id and returns the fixed message
                // instead.
                if (!hostId.Equals("ffffffff")) {
                    return hostId;
                }
            }

            return hostIdNotAvailable;
        }

        private const string hostIdNotAvailable = "Not available. Check the network adaptor.";
    }
}
