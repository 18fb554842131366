/*
 * Reports whether license activation succeeded and the activation key it returned.
 */
namespace Common.Models
{
    public class LicenseActivationAPIResponse
    {
        public bool ActivationProcessSuccess { get; set; }
        public string ActivationKey { get; set; }
    }
}
