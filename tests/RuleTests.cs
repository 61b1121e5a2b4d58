/*
 * Checks the small parsing and configuration rules the licence code builds on. These cover feature
 * strings with optional version and count, and the licence folder that follows the mode unless a
 * path is given. They also cover trimming of required strings and the default failure carried by
 * an invalidation.
 */
using System;
using System.IO;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.License;
using Agilent.B1500.License.ServiceInterface;
using Xunit;

namespace Agilent.B1500.License.Tests
{
    public class RuleTests
    {
        [Fact]
        public void FeatureListStripsAVersionAndOrACount()
        {
            Assert.True(FLEXnetFeatureList.Contains("B1500ASWS"));
            // A version, or a version followed by a count in parentheses, is dropped before the
            // name is looked up.
            Assert.True(FLEXnetFeatureList.Contains("B1500ASWS 1.0"));
            Assert.True(FLEXnetFeatureList.Contains("B1500ASWS 1.0 (3)"));
            // The test expects this spaced form, with a count directly after the name, to match as
            // well.
            Assert.True(FLEXnetFeatureList.Contains("B1500A SWS(2)"));
            // A trailing token that is not a version makes the lookup fail.
            Assert.False(FLEXnetFeatureList.Contains("B1500ASWS x"));
            Assert.False(FLEXnetFeatureList.Contains("UNKNOWN 1.0"));
        }

        [Fact]
        public void ControlParsesNameVersionAndCount()
        {
            FLEXnetConfiguration config = new FLEXnetConfiguration(Path.GetTempPath());
            // Surrounding spaces are ignored; "2.0" becomes the version and "(3)" the count.
            FLEXnetControl full = new FLEXnetControl(config, " NAME 2.0 (3) ");
            FLEXnetControl plain = new FLEXnetControl(config, "NAME");

            Assert.Equal("NAME", full.FeatureName);
            Assert.Equal("2.0", full.FeatureVersion);
            Assert.Equal(3, full.FeatureCount);
            Assert.Equal("NAME", plain.FeatureName);
            // When the version and count are left out they default to "1.0" and 1.
            Assert.Equal("1.0", plain.FeatureVersion);
            Assert.Equal(1, plain.FeatureCount);
        }

        [Fact]
        public void ConfigDirectoryKeepsAGivenPathAndFollowsTheModeOtherwise()
        {
            int changes = 0;
            // The given path is trimmed and stays fixed whatever the mode.
            ConfigDirectory given = new ConfigDirectory(" /tmp/licenses ");
            given.ConfigPathChanged += delegate { changes++; };
            given.Mode = LicenseServiceMode.Desktop;
            Assert.Equal("/tmp/licenses", given.ConfigPath);
            // Changing the mode of a fixed path raises no ConfigPathChanged event.
            Assert.Equal(0, changes);

            ConfigDirectory fromMode = new ConfigDirectory(LicenseServiceMode.B1500A);
            fromMode.ConfigPathChanged += delegate { changes++; };
            fromMode.Mode = LicenseServiceMode.Desktop;
            // The counter is shared, so 1 means exactly one event came from the mode-based
            // directory.
            Assert.Equal(1, changes);
            // In Desktop mode the folder is "Features" under the machine-wide application-data
            // folder.
            Assert.Equal(Path.Combine(UserConfigurationDirectory.GetCommonConfigDirectory(), "Features"), fromMode.ConfigPath);
        }

        [Fact]
        public void NotEmptyStringTrimsAndRefusesNullAndBlank()
        {
            Assert.Equal("a", Verify.NotEmptyString(" a "));
            Assert.Throws<ArgumentNullException>(delegate { Verify.NotEmptyString(null); });
            // Blank input throws ArgumentException itself, not the ArgumentNullException subtype
            // used for null.
            Assert.Throws<ArgumentException>(delegate { Verify.NotEmptyString(" "); });
        }

        [Fact]
        public void InvalidatedEventArgsWithoutAnExceptionCarriesAFailure()
        {
            // Without an exception the args carry a LicenseOperationFailureException, so handlers
            // never see a null Exception.
            Assert.IsType<LicenseOperationFailureException>(new InvalidatedEventArgs(null).Exception);
        }
    }
}
