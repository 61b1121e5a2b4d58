using System;

namespace Agilent.B1500.License
{
  public class HostIdNotFoundException : ApplicationException
  {
    #region ----- Constructors -----
    /// <summary>
    /// Sole constructor, so instances carry no custom message or inner exception.
    /// </summary>
    public HostIdNotFoundException() { }
    #endregion
  }
}
