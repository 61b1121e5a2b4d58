/*
 * Re-checks every feature in the set by trying to claim it, and records the outcome in its
 * Licensed flag. The set passed to the constructor is changed in place and then returned.
 */
using System;
using Agilent.B1500.License.ServiceInterface;

namespace Agilent.B1500.License
{
    /// <summary>
    /// LicenseInformation.cs
    /// </summary>
    public class LicenseInformation
    {
        /// <param name="features">Features</param>
        public LicenseInformation(FeatureDescriptorSet features)
        {
            if (features == null) { throw new ArgumentNullException(); }
            this.features = features;
        }


        /// <summary>
        /// Update licensing status.
        /// </summary>
        /// <returns></returns>
        public IFeatureDescriptorSet UpdateFeatures()
        {
            for (int i = 0; i < features.Count; ++i)
            {
                // Licensed is cleared first, so a claim that throws LicenseFunctionException
                // leaves it false. Any other exception propagates and leaves later features
                // untouched.
                features[i].Licensed = false;
                try
                {
                    // The claim is disposed as soon as the flag is set, so each feature is held
                    // only while it is being tested.
                    using (Feature.Claim(features[i]))
                    {
                        features[i].Licensed = true;
                    }
                }
                catch (LicenseFunctionException) { }
            }

            return features;
        }


        private FeatureDescriptorSet features;
    }
}
