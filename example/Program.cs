/*
 * Runs the licence service from the command line the way a host program would. It builds a
 * provider for the chosen mode and prints the host ID. It may then import a licence file, lists
 * every feature with whether it is licensed, and may claim one feature. After the claim it shows
 * whether the feature is still claimed once its handle has been disposed.
 */
using System;
using Agilent.B1500.License;
using Agilent.B1500.License.ServiceInterface;

namespace Agilent.B1500.License.Example
{
    /// <summary>
    /// Uses the licence service as a host program would.
    /// Arguments: MODE (B1500A or Desktop) [LICENSE-FILE or -] [ABSTRACT-FEATURE-NAME]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // Enum.Parse matches case exactly, so "b1500a" fails with ArgumentException; with no
            // arguments the mode falls back to B1500A.
            LicenseServiceMode mode = (LicenseServiceMode)Enum.Parse(typeof(LicenseServiceMode), args.Length > 0 ? args[0] : "B1500A");
            ILicenseServiceProvider provider = new LicenseServiceProvider(mode);
            Console.WriteLine("Mode: {0}", mode);
            Console.WriteLine("Host ID: {0}", provider.HostId);

            // A "-" in the second place skips the import, so a feature name can still be given
            // third without naming a licence file.
            if (args.Length > 1 && args[1] != "-")
            {
                try
                {
                    provider.ImportLicense(args[1]);
                    Console.WriteLine("Imported {0}", args[1]);
                }
                catch (Exception e)
                {
                    // Any import failure, such as a file for another host or a missing file, is
                    // printed and the run goes on to the listing.
                    Console.WriteLine("Import refused: {0}", e.Message);
                }
            }

            IFeatureDescriptorSet features = provider.Features;
            for (int i = 0; i < features.Count; ++i)
            {
                IFeatureDescriptor feature = features[i];
                // Left-aligned columns of 12, 8 and 22 characters keep the rows lined up; longer
                // values push the later columns right.
                Console.WriteLine("{0,-12} {1,-8} {2,-22} {3}", feature.Name, feature.Model, feature.Description,
                                  feature.Licensed ? "licensed" : "not licensed");
            }

            if (args.Length > 2)
            {
                // The descriptor is created before the try, so only failures of the claim itself
                // reach the catch below.
                IFeatureDescriptor descriptor = LicenseServiceProvider.CreateFeatureDescriptor(args[2]);
                try
                {
                    using (IFeature feature = Feature.Claim(descriptor))
                    {
                        Console.WriteLine("{0}: claimed {1}", descriptor.Name, Feature.IsClaimed(descriptor));
                    }
                    Console.WriteLine("{0}: claimed after dispose {1}", descriptor.Name, Feature.IsClaimed(descriptor));
                }
                catch (LicenseFunctionException e)
                {
                    Console.WriteLine("{0}: refused: {1}", descriptor.Name, e.Message);
                }
            }
        }
    }
}
