/*
 * Delegate signature for the Invalidated events on license controls and features.
 */
namespace Agilent.B1500.License
{
  public delegate void InvalidatedEventHandler(object sender, InvalidatedEventArgs args);
}
