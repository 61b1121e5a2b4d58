/*
 * Checks the provider against the feature names, the network interfaces and the licence folder. It
 * checks the listed features and their licence state in both modes and the host ID read from the
 * Ethernet addresses. It also covers importing licence files and creating descriptors by abstract
 * name. Import tests write temporary files and delete both the source and any copy in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Agilent.B1500.License;
using Agilent.B1500.License.ServiceInterface;
using Xunit;

// The library keeps static state: the mode, the claimed features and the providers.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agilent.B1500.License.Tests
{
    public class LicenseServiceProviderTests
    {
        [Fact]
        public void FeaturesFollowEnumerateWithOnlyTheLegacyFeatureLicensed()
        {
            // Building a provider also sets the static mode that later tests read.
            IFeatureDescriptorSet features = new LicenseServiceProvider(LicenseServiceMode.B1500A).Features;
            string[] names = AbstractFeatureName.Enumerate();

            Assert.Equal(names.Length, features.Count);
            // The first entry is always the legacy feature, and it is the only one licensed.
            Assert.Equal("B1540A002", features[0].Name);
            Assert.Equal("B1540A", features[0].Model);
            Assert.Equal("Legacy device support", features[0].Description);
            Assert.True(features[0].Licensed);
            for (int i = 1; i < names.Length; ++i)
            {
                bool support = names[i].StartsWith("extensionSupport");
                // Support names lose 16 leading characters and the others lose 15; for instance
                // "extensionSupportB1500A" gives model B1500A and name B1500ASWS.
                string model = names[i].Substring(support ? 16 : 15);
                Assert.Equal(model + (support ? "SWS" : "USWS"), features[i].Name);
                Assert.Equal(model, features[i].Model);
                Assert.Equal(support ? "Extension support" : "Extension update", features[i].Description);
                Assert.False(features[i].Licensed);
            }
        }

        [Fact]
        public void SwitchingTheModeSwapsTheLegacyFeature()
        {
            IFeatureDescriptorSet desktop = new LicenseServiceProvider(LicenseServiceMode.Desktop).Features;
            // The manager's mode follows the provider constructed last.
            Assert.Equal(LicenseServiceMode.Desktop, FeatureConfigurationManager.Mode);
            Assert.Equal("B1541A002", desktop[0].Name);
            Assert.True(desktop[0].Licensed);

            IFeatureDescriptorSet b1500 = new LicenseServiceProvider(LicenseServiceMode.B1500A).Features;
            Assert.Equal("B1540A002", b1500[0].Name);
            // Entries after the first match across modes because equality compares names only.
            Assert.Equal(desktop[1], b1500[1]);
        }

        [Fact]
        public void HostIdIsTheLastValidEthernetAddress()
        {
            // Interfaces are visited in ordinal order, so the last valid address wins.
            string[] interfaces = Directory.GetDirectories("/sys/class/net");
            Array.Sort(interfaces, StringComparer.Ordinal);
            string expected = null;
            foreach (string path in interfaces)
            {
                // "aa:bb:cc:dd:ee:ff" becomes "aabbccddeeff"; addresses that are not 12
                // characters, are all zeros or match the invalid pattern are skipped.
                string address = File.ReadAllText(Path.Combine(path, "address")).Trim().Replace(":", "");
                if (address.Length == 12 && address != "000000000000"
                    && !FLEXnetConfiguration.INVALID_HOSTID_REGEXP.IsMatch(address))
                    expected = address;
            }

            Assert.NotNull(expected);
            Assert.Equal(expected, new LicenseServiceProvider(LicenseServiceMode.B1500A).HostId);
        }

        [Fact]
        public void ImportCopiesAFileForThisHostIntoTheLicenseFolderOnce()
        {
            LicenseServiceProvider provider = new LicenseServiceProvider(LicenseServiceMode.B1500A);
            // The file names this host's own ID, so the import passes the host check.
            string source = NewLicenseFile("SERVER this_host HOSTID=" + provider.HostId);
            string target = Path.Combine(FeatureConfigurationManager.Directory.ConfigPath, Path.GetFileName(source));
            try
            {
                provider.ImportLicense(source);
                Assert.True(File.Exists(target));
                // A second import of the same file is expected to fail with IOException because
                // the copy already exists.
                Assert.Throws<IOException>(delegate { provider.ImportLicense(source); });
            }
            finally
            {
                File.Delete(source);
                File.Delete(target);
            }
        }

        [Fact]
        public void ImportRefusesAnotherHostsFileAndAMissingFile()
        {
            LicenseServiceProvider provider = new LicenseServiceProvider(LicenseServiceMode.B1500A);
            string source = NewLicenseFile("SERVER other_host HOSTID=0123456789ab");
            try
            {
                Assert.Throws<HostIdMismatchingException>(delegate { provider.ImportLicense(source); });
                // A refused file must not be copied into the licence folder.
                Assert.False(File.Exists(Path.Combine(FeatureConfigurationManager.Directory.ConfigPath, Path.GetFileName(source))));
            }
            finally
            {
                File.Delete(source);
            }
            // The source has been deleted by now, so the same call must fail with
            // FileNotFoundException.
            Assert.Throws<FileNotFoundException>(delegate { provider.ImportLicense(source); });
        }

        [Fact]
        public void CreateFeatureDescriptorCopiesAKnownFeatureAndRefusesAnUnknownName()
        {
            IFeatureDescriptorSet features = new LicenseServiceProvider(LicenseServiceMode.B1500A).Features;
            IFeatureDescriptor descriptor = LicenseServiceProvider.CreateFeatureDescriptor(AbstractFeatureName.ExtensionSupportB1500A);

            // The two are equal by name but are different objects, so changing the copy leaves the
            // provider's list alone.
            Assert.Equal(features[3], descriptor);
            Assert.NotSame(features[3], descriptor);
            Assert.Equal("B1500A", descriptor.Model);
            Assert.Throws<ArgumentException>(delegate { LicenseServiceProvider.CreateFeatureDescriptor("noSuchFeature"); });
        }

        private static string NewLicenseFile(string line)
        {
            // The GUID in "N" form is 32 hex digits without hyphens, which gives each test its own
            // .lic file in the temp folder.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lic");
            File.WriteAllText(path, line + Environment.NewLine);
            return path;
        }
    }
}
