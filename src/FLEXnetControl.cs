/*
 * Represents one licensed feature held through FLEXnet. The constructor splits a feature spec into
 * a license name, a version and a count. Validate performs a test checkout. Lock borrows the
 * license and starts a 30 second heartbeat timer, and Unlock checks the license in and stops the
 * timer. The static features and controls tables record locked instances across all instances. A
 * failed heartbeat, or a call to Invalidate, unlocks the license and raises Invalidated.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Threading;
using Agilent.B1500.License.ServiceInterface;

namespace Agilent.B1500.License {

    internal class FLEXnetControl : ILicenseControl, IDisposable {
    #region statics
        /// <summary>
        /// Keyed by the full trimmed feature spec; the first instance to lock a given spec is the
        /// one stored.
        /// </summary>
        static private Hashtable features = new Hashtable();
        static private ArrayList controls = new ArrayList();
        static private readonly TimeSpan pollInterval = TimeSpan.FromSeconds(30.0);
    #endregion
        private FLEXnetConfiguration config;
        private string featureName;
        private string featureVersion;
        private string licenseName;
        private int featureCount;
        private bool locking;
        private InvalidatedEventHandler invalidated;
        private Timer watcher;

        /// <summary>
        /// For example, "ABC 2.0 (3)" gives a count of 3 and leaves "ABC 2.0", which then gives
        /// version "2.0" and name "ABC". The count is stripped first because both patterns are
        /// anchored at the end. Without suffixes, the defaults are a count of 1 and version "1.0".
        /// </summary>
        public FLEXnetControl(FLEXnetConfiguration config, string featureName) {
            if (config == null || featureName == null) {
                throw new ArgumentNullException();
            }
            this.config = config;
            this.featureName = featureName.Trim();
            this.licenseName = (string)this.featureName.Clone();

            Regex countPattern = new Regex(@"\((\d+)\)\s*$");
            Regex versionPattern = new Regex(@"\s+(\d+\.\d+)\s*$");
            Match result = countPattern.Match(licenseName);
            if (result.Success) {
                featureCount = Convert.ToInt32(result.Groups[1].Value);
                // "$`" is the text before the match, i.e. the spec with the count removed.
                licenseName = result.Result("$`").Trim();
            }
            else {
                featureCount = 1;
            }
            result = versionPattern.Match(licenseName);
            if (result.Success) {
                featureVersion = result.Result("$1");
                licenseName = result.Result("$`").Trim();
            }
            else {
                featureVersion = "1.0";
            }

            locking = false;
            // A no-op default keeps the invalidated delegate from being null when it is raised.
            invalidated = new InvalidatedEventHandler(InvalidatedFallback);
        }
        /// <summary>
        /// Collection of a still-locked instance checks the license in through Unlock.
        /// </summary>
        ~FLEXnetControl() {
            Dispose();
        }
        public void Validate() {
            config.EnsureInitialized();
            // Test-only checkout; a nonzero result becomes an exception through ThrowOnError,
            // before the host id is checked.
            ThrowOnError(FLEXnetWrapper.Checkout(licenseName, featureVersion, featureCount, 
                                                 (int)FLEXnetCheckoutFlag.TestOnly, 16384));

            string hostId = FLEXnetWrapper.GetHostIdOfFeature(licenseName);

            if( hostId != null ) {

                // A null host id passes; only an id matching the invalid pattern is rejected.
                if( FLEXnetConfiguration.INVALID_HOSTID_REGEXP.Match(hostId).Success ) {
                    throw new LicenseInvalidOperationException(featureName);
                }
            }
        }
        public void Lock() {
            // The flag is checked without the lock for speed, then again inside the lock so
            // concurrent callers check out only once.
            if (locking) {
                return;
            }
            lock (this) {
                if (!locking) {
                    config.EnsureInitialized();

                    ThrowOnError(FLEXnetWrapper.Checkout(licenseName, featureVersion, featureCount, 
                                                       ((int)FLEXnetCheckoutFlag.Borrow), 16384));

                    // If Checkout throws, this is skipped, so the instance stays unlocked and
                    // unregistered.
                    locking = true;
                    SwitchWatcher(true);
                }
            }
            lock (features) {
                if( !features.ContainsKey(featureName) )
                    features.Add(featureName, this);
            }

            lock (controls) {
                if (!controls.Contains(this))
                    controls.Add(this);
            }
        }
        public void Unlock() {
            if (locking) {
                lock (this) {
                    if (locking) {
                        config.EnsureInitialized();
                        FLEXnetWrapper.Checkin(licenseName, 0);
                        locking = false;
                        SwitchWatcher(false);
                    }
                }

                lock (features) {
                    // Removes the entry only if this instance owns it, so another instance locked
                    // under the same spec keeps its entry.
                    if( features.ContainsKey(featureName) && features[featureName]==this )
                        features.Remove(featureName);
                }
                lock (controls) {
                    int index = controls.IndexOf(this);
                    if (index >= 0)
                        controls.RemoveAt(index);
                }
            }
        }
        public void Dispose() {
            Unlock();
        }
        public void Invalidate() {
            Unlock();
            // The event is raised even if the instance was not locked.
            invalidated(this, new InvalidatedEventArgs(new LicenseOperationFailureException(featureName, "Failed to connect the license server.")));
        }
        public event InvalidatedEventHandler Invalidated {
            add {
                lock (invalidated) {
                    invalidated += value;
                }
            }
            remove {
                lock (invalidated) {
                    invalidated -= value;
                }
            }
        }
        public string FeatureName {
            get { return this.licenseName; }
        }
        public string FeatureVersion {
            get { return featureVersion; }
        }
        public int FeatureCount {
            get { return featureCount; }
        }

        /// <summary>
        /// Example: code -20 throws LicenseDeviceBusyException with the message "(-20) : " followed
        /// by the library's error text. Unlisted nonzero codes fall to
        /// LicenseInvalidOperationException.
        /// </summary>
        private void ThrowOnError(int code) {
            if (code == 0) {
                return;
            }
            string str = "(" + code + ") : " + FLEXnetWrapper.GetErrorString();
            switch (code) {
            case -95:
            case -5:
            case -1:
                throw new FunctionNotLicensedException(featureName);
            case -23:
            case -20:
                throw new LicenseDeviceBusyException(featureName, str);
            case -21:
            case -10:
            case -4:
                throw new LicenseOperationFailureException(featureName, str);
            default:
                throw new LicenseInvalidOperationException(featureName, str);
            }
        }
        private void SwitchWatcher(bool enable) {
            if (enable) {
                // The first tick comes one interval after locking, then every 30 seconds.
                watcher = new Timer(new TimerCallback(Watch), null, pollInterval, pollInterval);
            }
            else if (watcher != null) {
                watcher.Dispose();
                watcher = null;
            }
        }
        /// <summary>
        /// Runs on a timer thread. lock(this) serializes it with Lock and Unlock, and the nested
        /// lock taken by Unlock is allowed because Monitor locks are reentrant.
        /// </summary>
        private void Watch(object state) {
            lock (this) {
                try {
                    ThrowOnError(FLEXnetWrapper.Heartbeat());
                }
                catch (LicenseOperationException error) {
                    Unlock();
                    invalidated(this, new InvalidatedEventArgs(error));
                }
            }
        }
        private static void InvalidatedFallback(object sender, InvalidatedEventArgs args) {}
    }
}
