/*
 * Argument guards that check their input and return it, plus the contracts for license controls
 * and features, which are both disposable and both raise Invalidated.
 */
using System;

namespace Agilent.B1500.License 
{
  public class Verify
  {
    /// <summary>
    /// Returns a trimmed copy of the input: null throws ArgumentNullException, and whitespace-only
    /// input such as "  " trims to empty and throws ArgumentException.
    /// </summary>
    public static string NotEmptyString(string str)
    {
      ThrowForNull(str);
      str = str.Trim();
      if(str == string.Empty) throw new System.ArgumentException();
      return str;
    }

    public static ServiceInterface.FeatureDescriptor NotNull(ServiceInterface.FeatureDescriptor descriptor)
    {
      ThrowForNull(descriptor);
      return descriptor;
    }

    public static ServiceInterface.IFeatureDescriptor NotNull(ServiceInterface.IFeatureDescriptor descriptor)
    {
      ThrowForNull(descriptor);
      return descriptor;
    }

    public static ILicenseControl NotNull(ILicenseControl licenseControl)
    {
      ThrowForNull(licenseControl);
      return licenseControl;
    }

    /// <summary>
    /// Used by every guard; the exception it throws carries no parameter name.
    /// </summary>
    public static void ThrowForNull(object obj)
    {
      if(obj == null) throw new ArgumentNullException();
    }
  }

  public interface ILicenseControl: IDisposable
  {
    void Validate();
    void Lock();
    void Unlock();
    event InvalidatedEventHandler Invalidated;
  }

  public interface IFeature : ICloneable, IDisposable
  {
    ServiceInterface.IFeatureDescriptor Descr {get;}
    event InvalidatedEventHandler Invalidated;
  }
}
