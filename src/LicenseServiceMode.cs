/*
 * Enumerates two license service modes, B1500A and Desktop.
 */
namespace Agilent.B1500.License
{
  public enum LicenseServiceMode
  {
    B1500A,
    Desktop
  }
}
