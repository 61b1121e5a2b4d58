/*
 * Fronts the license service. Construction writes the mode into FeatureConfigurationManager, and
 * later name mapping reads it from there. ImportLicense checks that the file exists and mentions
 * this machine's host id before handing it to FeatureConfigurationManager.
 */
using System;
using System.IO;
using System.Text;

using Agilent.B1500.License.ServiceInterface;
using Agilent.B1500.InterOpModels;

namespace Agilent.B1500.License
{
    public class LicenseServiceProvider : AutoMarshalByRefObject, ILicenseServiceProvider
    {
        public LicenseServiceProvider(LicenseServiceMode mode)
        {
            LicenseServiceProvider.Initialize(mode);
        }


        #region ILicenseServiceProvider Members
        public IFeatureDescriptorSet Features
        {
            get{ return FeatureConfigurationManager.Features; }
        }


        public string HostId
        {
            get { return LicenseServiceProvider.GetHostId(); }
        }


        public void ImportLicense(String filepath)
        {
            if (filepath == null) { throw new ArgumentNullException(); }
            else if (!File.Exists(filepath))
            {
                // The message is the default FileNotFoundException text, then a newline, then the
                // path.
                throw new FileNotFoundException(new StringBuilder(new FileNotFoundException().Message).Append(Environment.NewLine).Append(filepath).ToString(), filepath);
            }

            // Verification runs first, so a file without a matching host id throws and is never
            // imported.
            LicenseServiceProvider.VerifyHostId(filepath);
            FeatureConfigurationManager.ImportFile(filepath);
        }
        #endregion


        public static String GetHostId()
        {
            return LicenseControlProviderSet.GetHostId();
        }


        /// <summary>
        /// Initialize license service for specific license mode
        /// </summary>
        public static void Initialize(LicenseServiceMode mode)
        {
            FeatureConfigurationManager.Mode = mode;
        }


        public static IFeatureDescriptor CreateFeatureDescriptor(String abstractFeatureName)
        {
            if (abstractFeatureName == null) { throw new ArgumentNullException(); }

            // Mapping depends on the mode stored by Initialize, so the same abstract name can
            // resolve differently per mode.
            String featureName = AbstractFeatureMap.GetFeatureName(FeatureConfigurationManager.Mode, abstractFeatureName);
            IFeatureDescriptorSet set = FeatureConfigurationManager.Features;
            for (int i = 0; i < set.Count; ++i) {
                IFeatureDescriptor descriptor = set[i];
                if (descriptor.Name == featureName) {
                    // Returns a clone, so the caller gets a separate object rather than the entry
                    // held in the shared set.
                    return ((ICloneable)descriptor).Clone() as IFeatureDescriptor;
                }
            }

            // A name missing from the configured set still yields a new descriptor, never null.
            return new FeatureDescriptor(featureName);
        }


        private static void VerifyHostId(String filepath)
        {
            // With host id "abc123", the loop accepts any line containing the substring
            // "HOSTID=abc123".
            string hostIdInfo = string.Format("HOSTID={0}", LicenseServiceProvider.GetHostId());
            using (StreamReader sr = new StreamReader(filepath))
            {
                String line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.Contains(hostIdInfo))
                    {
                        return;
                    }
                }
            }
            // GetHostId is queried again to put the local id into the exception.
            throw new HostIdMismatchingException(LicenseServiceProvider.GetHostId());
        }
    }
}
