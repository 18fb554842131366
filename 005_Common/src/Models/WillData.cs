/*
 * A will's record: its creation time, client name, linked notary book id, comments, inheritance
 * registration details and attachments.
 */
using System;
using System.Collections.Generic;

namespace Common.Models
{
    public class WillData
    {
        public string Id { get; set; }
        public DateTime CreationTime { get; set; }
        public string ClientName { get; set; }
        public string NotaryBookId { get; set; }
        public string Comments { get; set; }
        public string InheritanceAreaName { get; set; }
        public string InheritanceRegisterName { get; set; }
        public DateTime InheritanceDepositDate { get; set; }
        /// <summary>
        /// Declared as an IEnumerable, so it may hold a lazy sequence that is enumerated anew on
        /// each read.
        /// </summary>
        public IEnumerable<Attachment> Attachments { get; set; }


    }
}
