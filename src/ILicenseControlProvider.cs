/*
 * Contract for creating a license control per feature name, plus refresh.
 */
namespace Agilent.B1500.License
{
  public interface ILicenseControlProvider
  {
    void Refresh();
    ILicenseControl Create(string featureName);
  }
}
