using System;
using Agilent.B1500.License.ServiceInterface;

namespace Agilent.B1500.License
{
    /// <summary>
    /// InvalidatedEventArgs.cs
    /// Provides data for an invalidation event.
    /// </summary>
    public class InvalidatedEventArgs : EventArgs
    {
        private readonly LicenseFunctionException exception;


        /// <param name="ex">A providing exception</param>
        public InvalidatedEventArgs(LicenseFunctionException ex) {
            // A null argument is replaced by an empty failure exception, so the Exception property
            // never returns null.
            this.exception = ex != null? ex : new LicenseOperationFailureException(String.Empty, String.Empty);
        }


        public LicenseFunctionException Exception {
            get { return this.exception; }
        }
    }
}
