/*
 * IRequest payload that carries the product ID together with an encrypted details string.
 */
using Torrelia.License.Interfaces;

namespace Torrelia.License.Models.LMS_DMZ
{
    internal class CreateRequestDTO : IRequest
    {   
        public string ProductId { get; set; }
        public string EncryptDetails { get; set; }
    }
}
