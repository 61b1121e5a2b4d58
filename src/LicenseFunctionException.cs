/*
 * Defines the exceptions the licence service raises. Every feature failure derives from
 * LicenseFunctionException, so one catch covers them all. Operation failures form a branch under
 * LicenseOperationException. A host-ID mismatch derives straight from ApplicationException and
 * escapes such a catch.
 */
using System;

namespace Agilent.B1500.License.ServiceInterface
{
    /// <summary>
    /// Root of the licence failures of a feature.
    /// </summary>
    public class LicenseFunctionException : ApplicationException
    {
        public LicenseFunctionException(string featureName, string message)
            : base(message) { }
    }


    /// <summary>
    /// A licence-manager operation on a feature went wrong.
    /// </summary>
    public class LicenseOperationException : LicenseFunctionException
    {
        public LicenseOperationException(string featureName, string message)
            : base(featureName, message) { }
    }


    public class LicenseOperationFailureException : LicenseOperationException
    {
        public LicenseOperationFailureException(string featureName, string message)
            : base(featureName, message) { }
    }


    public class LicenseDeviceBusyException : LicenseOperationException
    {
        public LicenseDeviceBusyException(string featureName, string message)
            : base(featureName, message) { }
    }


    public class LicenseInvalidOperationException : LicenseOperationException
    {
        /// <summary>
        /// For "B1500ASWS" the message reads "The license of B1500ASWS is not valid on this host."
        /// </summary>
        public LicenseInvalidOperationException(string featureName)
            : base(featureName, "The license of " + featureName + " is not valid on this host.") { }

        public LicenseInvalidOperationException(string featureName, string message)
            : base(featureName, message) { }
    }


    public class FunctionNotLicensedException : LicenseFunctionException
    {
        /// <summary>
        /// For "B1500ASWS" the message reads "B1500ASWS is not licensed."
        /// </summary>
        public FunctionNotLicensedException(string featureName)
            : base(featureName, featureName + " is not licensed.") { }
    }


    public class UnknownLicenseFeatureException : LicenseFunctionException
    {
        /// <summary>
        /// The message puts the rejected name first, as in "noSuchFeature is not a known license
        /// feature."
        /// </summary>
        public UnknownLicenseFeatureException(string featureName)
            : base(featureName, featureName + " is not a known license feature.") { }
    }


    /// <summary>
    /// A licence file was issued for another host than this one.
    /// </summary>
    public class HostIdMismatchingException : ApplicationException
    {
        /// <summary>
        /// The host ID goes in parentheses at the end of the message.
        /// </summary>
        public HostIdMismatchingException(string hostId)
            : base("The license file was not issued for this host (" + hostId + ").") { }
    }
}
