/*
 * A titled file attached to a CustomerApproval.
 */
using System;

namespace Common.Models
{
    public class CustomerApprovalFile
    {
        public Guid Id { get; set; }

        public string Title { get; set; }

        public FileData FileData { get; set; }
    }
}
