/*
 * Enumerates three signature levels, Qualified, Secured and NotSecured, each carrying a
 * Description attribute equal to its own name.
 */
using System.ComponentModel;

namespace Common.Models
{
    public enum SigResult
    {
        [Description("Qualified")]
        Qualified,
        [Description("Secured")]
        Secured,
        [Description("NotSecured")]
        NotSecured,
    }
}
