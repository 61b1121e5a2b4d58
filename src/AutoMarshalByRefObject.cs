using System;

namespace Agilent.B1500.InterOpModels
{
    /// <summary>
    /// Base of the services that a host program may reach by reference.
    /// </summary>
    public abstract class AutoMarshalByRefObject : MarshalByRefObject
    {
    }
}
