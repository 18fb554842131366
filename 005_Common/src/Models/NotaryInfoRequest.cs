/*
 * A request carrying only a notary license number, as a 32-bit integer.
 */
using System;

namespace Common.Models
{
    public class NotaryInfoRequest
    {
        public Int32 LicenseNumber { get; set; }
    }
}
