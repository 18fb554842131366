/*
 * Table row for a file attached to a customer approval. The constructor copies only Title, and the
 * row is tied to its parent through CustomerApprovalId.
 */
using Common.Models;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.DAOs
{
	[Table("CustomerApprovalFile")]
	public class CustomerApprovalFileDAO
	{
		public CustomerApprovalFileDAO()
		{
			
		}

	    public CustomerApprovalFileDAO(CustomerApprovalFile customerApprovalFile)
	    {
	        Title = customerApprovalFile.Title;
	    }

	    public Guid Id { get; set; }

		public Guid CustomerApprovalId { get; set; }

		public string Title { get; set; }

		public virtual CustomerApprovalDAO CustomerApproval { get; set; }
	} 
}
