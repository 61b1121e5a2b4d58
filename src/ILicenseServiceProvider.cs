using System;

namespace Agilent.B1500.License.ServiceInterface
{
    /// <summary>
    /// What a host program asks of the licence service.
    /// </summary>
    public interface ILicenseServiceProvider
    {
        IFeatureDescriptorSet Features { get; }
        string HostId { get; }
        void ImportLicense(String filepath);
    }
}
