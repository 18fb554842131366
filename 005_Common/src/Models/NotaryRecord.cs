/*
 * One notary record: template, internal number, type, status, event type, client, copies, fee,
 * remark and dates. It also holds the record file, its customers and its additional documents.
 */
using Common.Enums;
using System;
using System.Collections.Generic;

namespace Common.Models
{
    public class NotaryRecord
    {
        public Guid Id { get; set; }

        public Guid TemplateId { get; set; }

        public string TemplateName { get; set; }        

        public string InternalNotoryNumber { get; set; }

        public NotaryDataType RecordType { get; set; }

        public NotaryRecordStatus Status { get; set; }

        public TemplateType EventType { get; set; }

        public string ClientName { get; set; }

        public int Copies { get; set; }

        public float Fee { get; set; }

        public string Remark { get; set; }

        public DateTime CreationDate { get; set; }

        /// <summary>
        /// CloseRecordDate and WillDate are not nullable, so an unset one reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CloseRecordDate { get; set; }

        public DateTime WillDate { get; set; }
        public string WillNumber { get; set; }
        public FileData FileData { get; set; }
        public virtual ICollection<CustomerApproval> CustomerApproval { get; set; }
        public virtual ICollection<AdditionalNotaryDocument> AdditinalNotoryDocuments { get; set; }
    }
}
