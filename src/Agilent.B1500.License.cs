/*
 * Keeps the license feature names and tracks which licensed features are in use. Claim looks up a
 * shared root Feature in a synchronized table keyed by descriptor, or builds one. It then returns
 * a new handle that shares the root's license control and use count. The first handle of a feature
 * locks the control, and disposing the last one unlocks and disposes it. Names in the obsolete
 * list skip locking, validation and invalidation notices. FLEXnetFeatureList checks a feature name
 * against a fixed set after stripping a version or count suffix and all spaces.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Agilent.B1500.License.ServiceInterface;
using IFeatureDescriptor = Agilent.B1500.License.ServiceInterface.IFeatureDescriptor;

namespace Agilent.B1500.License
{
	public class AbstractFeatureName
	{
		public const string LegacyDeviceSupport = "legacyDeviceSupport";
		public const string ExtensionSupportB1505A = "extensionSupportB1505A";
		public const string ExtensionUpdateB1505A = "extensionUpdateB1505A";
		public const string ExtensionSupportB1500A = "extensionSupportB1500A";
		public const string ExtensionUpdateB1500A = "extensionUpdateB1500A";
		public const string ExtensionSupportE5270B = "extensionSupportE5270B";
		public const string ExtensionUpdateE5270B = "extensionUpdateE5270B";
		public const string ExtensionSupportB2901A = "extensionSupportB2901A";
		public const string ExtensionUpdateB2901A = "extensionUpdateB2901A";
		public const string ExtensionSupportB2902A = "extensionSupportB2902A";
		public const string ExtensionUpdateB2902A = "extensionUpdateB2902A";
		public const string ExtensionSupportB2911A = "extensionSupportB2911A";
		public const string ExtensionUpdateB2911A = "extensionUpdateB2911A";
		public const string ExtensionSupportB2912A = "extensionSupportB2912A";
		public const string ExtensionUpdateB2912A = "extensionUpdateB2912A";
		public const string ExtensionSupportB2901BL = "extensionSupportB2901BL";
		public const string ExtensionUpdateB2901BL = "extensionUpdateB2901BL";
		public const string ExtensionSupportB2901B = "extensionSupportB2901B";
		public const string ExtensionUpdateB2901B = "extensionUpdateB2901B";
		public const string ExtensionSupportB2902B = "extensionSupportB2902B";
		public const string ExtensionUpdateB2902B = "extensionUpdateB2902B";
		public const string ExtensionSupportB2910BL = "extensionSupportB2910BL";
		public const string ExtensionUpdateB2910BL = "extensionUpdateB2910BL";
		public const string ExtensionSupportB2911B = "extensionSupportB2911B";
		public const string ExtensionUpdateB2911B = "extensionUpdateB2911B";
		public const string ExtensionSupportB2912B = "extensionSupportB2912B";
		public const string ExtensionUpdateB2912B = "extensionUpdateB2912B";
		/// <summary>
		/// Returns a new array on each call holding all 27 names: the legacy name, then a
		/// support/update pair for each of 13 models.
		/// </summary>
		public static string[] Enumerate()
		{
			return new string[] {
				LegacyDeviceSupport,
				ExtensionSupportB1505A,ExtensionUpdateB1505A,
				ExtensionSupportB1500A,ExtensionUpdateB1500A,
				ExtensionSupportE5270B,ExtensionUpdateE5270B,
				ExtensionSupportB2901A,ExtensionUpdateB2901A,
				ExtensionSupportB2902A,ExtensionUpdateB2902A,
				ExtensionSupportB2911A,ExtensionUpdateB2911A,
				ExtensionSupportB2912A,ExtensionUpdateB2912A,
				ExtensionSupportB2901BL,ExtensionUpdateB2901BL,
				ExtensionSupportB2901B,ExtensionUpdateB2901B,
				ExtensionSupportB2902B,ExtensionUpdateB2902B,
				ExtensionSupportB2910BL,ExtensionUpdateB2910BL,
				ExtensionSupportB2911B,ExtensionUpdateB2911B,
				ExtensionSupportB2912B,ExtensionUpdateB2912B
			};
		}
	}
}
namespace Agilent.B1500.License
{
	/// Call Agilent.B1500.License.Feature.Claim(IFeatureDescriptor) before using a feature,
	/// and call Agilent.B1500.License.IFeature.Dispose() after using it.
	public class Feature : IFeature, System.ICloneable, System.IDisposable
	{
		/// <summary>
		/// Names on this list are claimed and counted like the rest. They never get Lock or
		/// Validate, and their control's invalidation is not passed to subscribers.
		/// </summary>
		private static readonly List<String> obsoletes
			= new List<String>(new String[] {
				"B1540A002",
				"B1541A002"
			});
		/// <summary>
		/// Maps each claimed descriptor to the first handle made for it. Lookups rely on the
		/// descriptor's own Equals and GetHashCode.
		/// </summary>
		private static System.Collections.Hashtable features = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
		private static bool isSecured = true;

		/// <summary>
		/// One Counter object is shared by reference among all handles cloned from the same root,
		/// so they read and change one use count.
		/// </summary>
		private Counter counter = new Counter(0);
		private IFeatureDescriptor descriptor;
		private InvalidatedEventHandler invalidated;
		private ILicenseControl licenseControl;
		private bool disposed;

		private class Counter
		{
			public int value;
			public Counter(int value)
			{
				this.value = value;
			}
			/// <summary>
			/// Changes the instance in place and returns it, so ++counter on a field moves the
			/// count seen by every handle sharing that Counter.
			/// </summary>
			public static Counter operator ++(Counter c)
			{
				c.value++;
				return c;
			}
			public static Counter operator --(Counter c)
			{
				c.value--;
				return c;
			}
			public static bool operator ==(Counter c, int value)
			{
				return c.value == value;
			}
			public static bool operator !=(Counter c, int value)
			{
				return !(c.value == value);
			}
			public override bool Equals(object obj)
			{
				try {
					// A non-Counter argument makes the cast throw, which is caught and gives
					// false; otherwise it compares references.
					return (object)this == (object)(Counter)obj;
				} catch {}
				return false;
			}
			public override int GetHashCode()
			{
				return value;
			}
		}

		/// <summary>
		/// Builds a root with count 0 that is not yet in the table; only the copy constructor
		/// counts and registers handles.
		/// </summary>
		private Feature(IFeatureDescriptor descriptor)
		{
			this.descriptor = Verify.NotNull(descriptor);
			// The no-op handler keeps invalidated from starting out null, so it can be invoked
			// without a check.
			invalidated = InvalidatedFallback;
			licenseControl = new LicenseControlProviderSet().Create(descriptor);
			if (licenseControl == null)
				throw new UnknownLicenseFeatureException(descriptor.Name);
		}

		private Feature(Feature x)
		{
			if (x == null)
				throw new ArgumentNullException();
			counter = x.counter;
			descriptor = x.descriptor;
			invalidated = InvalidatedFallback;
			licenseControl = x.licenseControl;
			licenseControl.Invalidated += NotifyLicenseControlInvalidated;
			lock (features)
				if (++counter == 1)
				{
					if (!obsoletes.Contains(descriptor.Name))
						licenseControl.Lock();
					features.Add(descriptor, this);
				}
		}

		/// <summary>
		/// Gives false for a null descriptor instead of throwing.
		/// </summary>
		public static bool IsObsolete(IFeatureDescriptor descriptor)
		{
			return descriptor != null && obsoletes.Contains(descriptor.Name);
		}

		/// If the feature specified by the descriptor is not claimed, this method claims it.
		/// Otherwise, return a claimed object.
		public static IFeature Claim(IFeatureDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException();
			// When unsecured, returns an uncounted root that is never locked or added to the
			// table.
			if (!isSecured)
				return new Feature(descriptor);
			lock (features)
			{
				Feature feature;
				if (features.ContainsKey(descriptor))
					feature = (Feature)features[descriptor];
				else
					feature = new Feature(descriptor);
				// Validation runs on every claim of a non-obsolete name, even when the feature is
				// already held.
				if (!obsoletes.Contains(descriptor.Name))
					feature.licenseControl.Validate();
				// A returned handle is never the root itself; e.g. a first claim makes a root
				// (count 0), and this copy brings the count to 1.
				return new Feature(feature);
			}
		}

		public IFeatureDescriptor Descr {
			// Hands out the descriptor's own Clone result, not the instance used as the table key.
			get { return (IFeatureDescriptor)((System.ICloneable)descriptor).Clone(); }
		}

		public event InvalidatedEventHandler Invalidated {
			add { lock (invalidated) invalidated += value; }
			remove { lock (invalidated) invalidated -= value; }
		}

		/// <summary>
		/// Unlike Claim, this validates even obsolete names, then adds one more counted handle.
		/// </summary>
		public object Clone()
		{
			licenseControl.Validate();
			return new Feature(this);
		}

		public void Dispose()
		{
			// A handle already disposed, or whose release already dropped the count to zero and
			// nulled its control, returns here, so each handle takes from the count once.
			if (licenseControl == null || disposed) return;
			disposed = true;
			// Unsubscribes before the count drops, so this handle gets no further invalidation
			// notices.
			licenseControl.Invalidated -= NotifyLicenseControlInvalidated;
			lock (features)
				if (--counter == 0)
				{
					features.Remove(descriptor);
					licenseControl.Unlock();
					licenseControl.Dispose();
					licenseControl = null;
				}
		}

		private void NotifyLicenseControlInvalidated(object sender, InvalidatedEventArgs args)
		{
			if( !obsoletes.Contains(descriptor.Name)) invalidated(this, args);
		}

		/// <summary>
		/// Placeholder target that keeps the delegate non-null when there are no subscribers.
		/// </summary>
		private static void InvalidatedFallback(object sender, InvalidatedEventArgs args)
		{
		}

		public static bool IsClaimed(IFeatureDescriptor descriptor)
		{
			return features.ContainsKey(descriptor);
		}

		/// If the correspond feature is claimed, this method releases it.
		/// Otherwise, nothing occurs.
		public static void Release(IFeatureDescriptor descriptor)
		{
			lock (features)
			{
				if (features.ContainsKey(descriptor))
				{
					Feature feature = (Feature)features[descriptor];
					// Forces a full release regardless of how many handles are open. It zeroes the
					// shared count and nulls the control on the table's handle only, then notifies
					// that handle's subscribers.
					features.Remove(feature.descriptor);
					feature.counter.value = 0;
					feature.licenseControl.Unlock();
					feature.licenseControl.Dispose();
					feature.licenseControl = null;
					feature.invalidated(feature, new InvalidatedEventArgs(new LicenseOperationFailureException(descriptor.Name, "Released the licese.")));
				}
			}
		}
	}
}
namespace Agilent.B1500.License
{
	class FLEXnetFeatureList
	{
		private static readonly string[] supportedFeatures = new string[] {
			"B1540A002",
			"B1541A002",
			"B1500ASWS",
			"B1500AUSWS",
			"B1505ASWS",
			"B1505AUSWS",
			"E5270BSWS",
			"E5270BUSWS",
			"B2901ASWS",
			"B2901AUSWS",
			"B2902ASWS",
			"B2902AUSWS",
			"B2911ASWS",
			"B2911AUSWS",
			"B2912ASWS",
			"B2912AUSWS",
			"B2901BLSWS",
			"B2901BLUSWS",
			"B2901BSWS",
			"B2901BUSWS",
			"B2902BSWS",
			"B2902BUSWS",
			"B2910BLSWS",
			"B2910BLUSWS",
			"B2911BSWS",
			"B2911BUSWS",
			"B2912BSWS",
			"B2912BUSWS"
		};

		/// <summary>
		/// Field initializers run before this body, so features already exists here although it is
		/// declared below. Hashtable.Add would throw on a duplicate name.
		/// </summary>
		static FLEXnetFeatureList()
		{
			foreach (string feature in supportedFeatures)
				Add(feature);
		}

		private static System.Collections.Hashtable features = new System.Collections.Hashtable();
		private static void Add(string featureName)
		{
			features.Add(featureName, true);
		}

		public static bool Contains(string featureName)
		{
			// Group 1 is lazy, so a trailing version, count or both are split off. For example,
			// "B2912B SWS 2.5" gives "B2912B SWS", which becomes "B2912BSWS" once spaces are
			// removed. With no suffix, the whole name is used with its spaces removed.
			Match match = new Regex(@"^(.+?)(\s+\d+\.\d+\s+\(\d+\)|\s+\d+\.\d+|\(\d+\))\s*$").Match(featureName);
			string name = (match.Success ? match.Groups[1].Value : featureName).Replace(" ", "");
			return features.Contains(name);
		}
	}
}
