/*
 * Looks up license feature strings in an embedded resource table through one ResourceManager built
 * in the static constructor. GetFeatureName maps a service mode and an abstract name to a concrete
 * feature id and throws when the table has no entry. GetModel and GetDescription then use that id
 * as a key suffix and return an empty string when nothing is found.
 */
using System;
using System.Resources;

namespace Agilent.B1500.License {

    internal class AbstractFeatureMap {
    
        private static ResourceManager map;
        static AbstractFeatureMap() {
            map = new ResourceManager(typeof(AbstractFeatureMap));
        }
        public static string GetFeatureName(LicenseServiceMode mode, string abstractName) {
            if (abstractName == null) {
                throw new ArgumentNullException();
            }
            // The key is the mode prefix, a dot and the abstract name, e.g. Desktop with "Foo"
            // gives "Desktop.Foo".
            string key = GetPrefix(mode) + "." + abstractName;
            string featureName = map.GetString(key);
            // A missing entry becomes ArgumentException, which RetrieveFeatures in
            // FeatureConfigurationManager catches to skip that feature.
            if (featureName == null) {
                throw new ArgumentException();
            }
            return featureName;
        }
        public static string GetModel(string featureName) {
            if (featureName == null) {
                throw new ArgumentNullException();
            }
            string key = "model." + featureName;
            string model = map.GetString(key);
            if (model != null) {
                return model;
            }
            return string.Empty;
        }
        public static string GetDescription(string featureName) {
            if (featureName == null) {
                throw new ArgumentNullException();
            }
            string key = "description." + featureName;
            string description = map.GetString(key);
            if (description != null) {
                return description;
            }
            return string.Empty;
        }
        private static string GetPrefix(LicenseServiceMode mode) {
            switch (mode) {
            case LicenseServiceMode.B1500A:
                return "B1500A";
            case LicenseServiceMode.Desktop:
                return "Desktop";
            default:
                // Also derives from ArgumentException, so RetrieveFeatures also swallows it.
                throw new ArgumentOutOfRangeException();
            }
        }

    }
}
