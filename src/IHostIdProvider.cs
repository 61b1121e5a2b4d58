/*
 * Declares a contract that returns a host identifier as a string.
 */
namespace Agilent.B1500.License
{
  public interface IHostIdProvider
  {
    string GetHostId();
  }
}
