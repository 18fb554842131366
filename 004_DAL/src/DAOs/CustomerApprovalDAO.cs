/*
 * Table row for one customer's approval within a notary record. It is built from the domain
 * CustomerApproval, and each attached file becomes its own CustomerApprovalFileDAO row. Id and the
 * owning record key are not set here.
 */
using Common.Enums;
using Common.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace DAL.DAOs
{
	[Table("CustomerApproval")]
	public class CustomerApprovalDAO
	{
		public CustomerApprovalDAO()
		{

		}

		public CustomerApprovalDAO(CustomerApproval customerApproval)
		{
			InternalCustomerIndex = customerApproval.InternalCustomerIndex;
			FirstName = customerApproval.FirstName;
			LastName = customerApproval.LastName;
			PersonalId = customerApproval.PersonalId;
			SigningType = customerApproval.SigningType;
			IdType = customerApproval.IdType;
			// A null file list on the source stays null here rather than becoming an empty
			// collection.
			CustomerApprovalFiles = customerApproval?.CustomerApprovalFiles?.Select(x => new CustomerApprovalFileDAO(x)).ToList();
		}

		public Guid Id { get; set; }

		public Guid NorotyRecordID { get; set; }

		public int InternalCustomerIndex { get; set; }

		public string FirstName { get; set; }

		public string LastName { get; set; }

		public string PersonalId { get; set; }

		public CustomerSigningType SigningType { get; set; }

		public CustomerIdType IdType { get; set; }

		public virtual NotaryRecordDAO NotoryRecord { get; set; }

		public virtual ICollection<CustomerApprovalFileDAO> CustomerApprovalFiles { get; set; }
	} 
}
