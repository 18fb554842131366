/*
 * Table row for a notary record, the root of the stored graph. Its constructor copies scalar
 * fields from the domain NotaryRecord and turns nested approvals and extra documents into their
 * own DAO rows. NotaryDbContext links those rows back through NorotyRecordID, and
 * DAOExtension.ToNotaryRecord performs the reverse mapping.
 */
using Common.Enums;
using Common.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace DAL.DAOs
{
	[Table("NotaryRecord")]
	public class NotaryRecordDAO
	{
		public NotaryRecordDAO()
		{
			
		}

		public NotaryRecordDAO(NotaryRecord notaryBookData)
		{
			TemplateId = notaryBookData.TemplateId;
			TemplateName = notaryBookData.TemplateName;

			InternalNotoryNumber = notaryBookData.InternalNotoryNumber;
			// Stored one lower than the enum's numeric value, so an enum value of 2 is saved as 1.
			// ToNotaryRecord adds the 1 back, so both sides must change together.
			RecordType = (int)notaryBookData.RecordType - 1;
			Status = notaryBookData.Status;
			ClientName = notaryBookData.ClientName;
			Fee = notaryBookData.Fee;
			Copies = notaryBookData.Copies;
			Remark = notaryBookData.Remark;
			CreationDate = notaryBookData.CreationDate;
			CloseRecordDate = notaryBookData.CloseRecordDate;
			// A null source list stays null instead of becoming an empty collection; the same
			// holds for the documents below.
			CustomerApproval = notaryBookData?.CustomerApproval?.Select(x => new CustomerApprovalDAO(x)).ToList();
			EventType = notaryBookData.EventType;
			AdditinalNotaryDocuments = notaryBookData?.AdditinalNotoryDocuments?.Select(x => new AdditionalNotaryDocumentDAO(x)).ToList();
			WillDate = notaryBookData.WillDate;
			WillNumber = notaryBookData.WillNumber;
		}

		/// <summary>
		/// Not copied from the domain record by the constructor.
		/// </summary>
		public Guid Id { get; set; }

		public Guid TemplateId { get; set; }

		public TemplateType EventType { get; set; }

		public string TemplateName { get; set; }

		public string InternalNotoryNumber { get; set; }

		public int Copies { get; set; }

		public string WillNumber { get; set; }

		public DateTime WillDate { get; set; }

		public int RecordType { get; set; }

		public NotaryRecordStatus Status { get; set; }

		public string ClientName { get; set; }

		public float Fee { get; set; }

		public string Remark { get; set; }

		public DateTime CreationDate { get; set; }

		public DateTime CloseRecordDate { get; set; }
		public virtual ICollection<CustomerApprovalDAO> CustomerApproval { get; set; }

		public virtual ICollection<AdditionalNotaryDocumentDAO> AdditinalNotaryDocuments { get; set; }
	} 
}
