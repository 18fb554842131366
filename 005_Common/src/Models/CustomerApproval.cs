/*
 * One customer in a notary record: name, personal id, id and signing types, and attached files.
 * NotaryRecord holds these in its CustomerApproval collection, and each carries its own
 * CustomerApprovalFile items.
 */
using Common.Enums;
using System;
using System.Collections.Generic;

namespace Common.Models
{
    public class CustomerApproval
    {
        public Guid Id { get; set; }

        public int InternalCustomerIndex { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string PersonalId { get; set; }

        public CustomerSigningType SigningType { get; set; }

        public CustomerIdType IdType { get; set; }

        public virtual ICollection<CustomerApprovalFile> CustomerApprovalFiles { get; set; }
    }
}
