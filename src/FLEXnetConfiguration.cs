/*
 * Manages one FLEXnet library session bound to a license file path. The session is set up lazily
 * by EnsureInitialized, and Reset and the LicenseFile setter tear it down and set it up again. The
 * sync lock orders these transitions, and the finalizer frees a session that is still open.
 * GetHostId reads the host id from the library and picks one usable token from it.
 */
using System;
using System.Text.RegularExpressions;

namespace Agilent.B1500.License {
    internal class FLEXnetConfiguration {
        /// <summary>
        /// Matches tokens made only of hex pairs whose first digit is 2 to 7, optionally followed
        /// by "00" pairs; GetHostId and FLEXnetControl.Validate reject such ids.
        /// </summary>
        public static Regex INVALID_HOSTID_REGEXP = new Regex("^([234567][0-9a-fA-F])+(00)*$");

        private readonly object sync;
        private string licenseFile;
        private bool initialized;

        public FLEXnetConfiguration(string licenseFile) {
            if (licenseFile == null) {
                throw new ArgumentNullException();
            }
            sync = new object();
            // Drops a trailing backslash, e.g. "C:\Features\" becomes "C:\Features". Because the
            // group is greedy, only the last backslash is removed, and a lone "\" does not match
            // and is kept.
            this.licenseFile = (new Regex(@"^(.+)\\+$")).Match(licenseFile).Success ? (new Regex(@"^(.+)\\+$")).Match(licenseFile).Groups[1].Value : licenseFile;
            initialized = false;
        }
        /// <summary>
        /// Closes the session if the object is collected without being reset.
        /// </summary>
        ~FLEXnetConfiguration() {
            if (initialized) {
                FinalizeFLEXnet();
                initialized = false;
            }
        }
        public void Reset() {
            lock (sync) {
                if (initialized) {
                    FinalizeFLEXnet();
                    initialized = false;
                }
                // Reinitializes even when no session was open, so this also serves as a first
                // initialization.
                FLEXnetConfiguration.InitializeFLEXnet(licenseFile);
                initialized = true;
            }
        }
        public void EnsureInitialized() {
            lock (sync) {
                if (!initialized) {
                    FLEXnetConfiguration.InitializeFLEXnet(licenseFile);
                    initialized = true;
                }
            }
        }
        public string GetHostId() {
            EnsureInitialized();

            string ret = FLEXnetWrapper.GetHostId();
            if (ret == null) {
                return null;
            }

            //strip surrounding white space and quotation marks, e.g. "0014 6FC4 8E22"
            //
            string resultToTrim = ret.Trim();
            char[] quotation = { '\"' };
            ret = resultToTrim.Trim(quotation);

            //divide host-id by space. ex. "0014 6FC4 8E22"
            //
            string[] hostIdArray = ret.Split(new char[] {' '});

            //take the last part that does not match the invalid host id pattern
            //
            string hostId = null;
            Regex regex = new Regex("^([234567][0-9a-fA-F])+(00)*$");
            // Scans from the end. For "0014 6FC4 8E22", the token "8E22" starts with 8 and does
            // not match, so it is returned. If every token matches, the result is null.
            for (int i = hostIdArray.Length-1 ; i >= 0 ; i-- ) {
                if (!regex.Match(hostIdArray[i]).Success) {
                    hostId = hostIdArray[i];
                    break;
                }
            }

            return hostId;
        }
        internal string LicenseFile {
            set {
                string licenseFileTemp = (new Regex(@"^(.+)\\+$")).Match(value).Success ? (new Regex(@"^(.+)\\+$")).Match(value).Groups[1].Value : value;

                // The comparison happens outside the lock, so an unchanged path costs no locking
                // and no reinitialization.
                if (this.licenseFile == licenseFileTemp) {
                    return;
                }
                lock (sync) {
                    this.licenseFile = licenseFileTemp;
                    // With no open session, only the path is stored, and the next
                    // EnsureInitialized uses it.
                    if (initialized) {
                        FinalizeFLEXnet();
                        initialized = false;
                        FLEXnetConfiguration.InitializeFLEXnet(this.licenseFile);
                        initialized = true;
                    }
                }
            }

            get { return this.licenseFile; }
        }
        private static void InitializeFLEXnet(string path) {
            //FLEXnetWrapper.FlexInit must be called as the first function
            FLEXnetWrapper.FlexInit();

            FLEXnetWrapper.Initialize();
            FLEXnetWrapper.SetAttribute(2, 1);
            FLEXnetWrapper.SetAttribute(71, 0);
            FLEXnetWrapper.SetAttribute(56, path);
        }
        private static void FinalizeFLEXnet() {
            FLEXnetWrapper.Free();

            //should be called last
            FLEXnetWrapper.FlexCleanup();
        }
    }

}
