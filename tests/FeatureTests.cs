/*
 * Checks how feature claims are counted, refused and released. Every test first puts the
 * provider's static mode on B1500A through Describe. Claims share static state, so each test
 * leaves its feature unclaimed for the next one.
 */
using System;
using Agilent.B1500.License;
using Agilent.B1500.License.ServiceInterface;
using Xunit;

namespace Agilent.B1500.License.Tests
{
    public class FeatureTests
    {
        [Fact]
        public void ClaimOfALicensedFeatureIsRefused()
        {
            // The tests that build the feature list expect this feature to be unlicensed in B1500A
            // mode.
            IFeatureDescriptor descriptor = Describe(AbstractFeatureName.ExtensionSupportB1500A);

            Assert.Throws<FunctionNotLicensedException>(delegate { Feature.Claim(descriptor); });
            // A refused claim must leave nothing claimed.
            Assert.False(Feature.IsClaimed(descriptor));
        }

        [Fact]
        public void AnObsoleteFeatureStaysClaimedUntilItsLastHandleIsDisposed()
        {
            IFeature first = Feature.Claim(Describe(AbstractFeatureName.LegacyDeviceSupport));
            IFeature second = Feature.Claim(Describe(AbstractFeatureName.LegacyDeviceSupport));
            // A clone is validated first, and the stand-in refuses it without raising the count.
            Assert.Throws<FunctionNotLicensedException>(delegate { first.Clone(); });

            first.Dispose();
            // A second Dispose of the same handle must not drop the count again, so the feature
            // stays claimed while the second handle lives.
            first.Dispose();
            Assert.True(Feature.IsClaimed(first.Descr));
            second.Dispose();
            Assert.False(Feature.IsClaimed(first.Descr));
        }

        [Fact]
        public void ReleaseUnclaimsAndTellsTheStoredHandle()
        {
            IFeature stored = Feature.Claim(Describe(AbstractFeatureName.LegacyDeviceSupport));
            IFeature other = Feature.Claim(Describe(AbstractFeatureName.LegacyDeviceSupport));
            InvalidatedEventArgs storedArgs = null;
            bool otherTold = false;
            stored.Invalidated += delegate(object sender, InvalidatedEventArgs args) { storedArgs = args; };
            other.Invalidated += delegate { otherTold = true; };

            // Release gets a newly built descriptor, so the equality-by-name rule is what finds
            // the claimed feature.
            Feature.Release(Describe(AbstractFeatureName.LegacyDeviceSupport));

            Assert.False(Feature.IsClaimed(stored.Descr));
            Assert.IsType<LicenseOperationFailureException>(storedArgs.Exception);
            // Only the first-claimed handle hears of the release; the other handle is not told.
            Assert.False(otherTold);
            other.Dispose();
            stored.Dispose();
            Assert.False(Feature.IsClaimed(stored.Descr));
        }

        private static IFeatureDescriptor Describe(string abstractName)
        {
            // Initialize runs on every call so that a mode left by an earlier test cannot change
            // the names created here.
            LicenseServiceProvider.Initialize(LicenseServiceMode.B1500A);
            return LicenseServiceProvider.CreateFeatureDescriptor(abstractName);
        }
    }
}
