/*
 * Settable license file path, DMZ path and product id.
 */
namespace Common.Interfaces
{
    public interface IConfigurationSettings
    {
        string LicenseFilePath { get; set; }
        string LicenseDMZPath { get; set; }
        string LicenseProductId { get; set; }
    }
}
