using Torrelia.License.Interfaces;

namespace Common.Interfaces
{
    /// <summary>
    /// Exposes the licence manager from the Torrelia licence library.
    /// </summary>
    public interface ILicenseWrapper
    {
        ILicenseManager GetLicenseManager();
    }
}
