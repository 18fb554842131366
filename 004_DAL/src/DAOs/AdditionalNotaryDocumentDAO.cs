/*
 * Table row for an extra document attached to a notary record. The constructor copies only Title
 * and Type from the domain model and leaves Id and the owning record key unset.
 */
using Common.Enums;
using Common.Models;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.DAOs
{
	[Table("AdditinalNotoryDocument")]
	public class AdditionalNotaryDocumentDAO
	{
		public AdditionalNotaryDocumentDAO()
		{
			
		}

	    public AdditionalNotaryDocumentDAO(AdditionalNotaryDocument additinalNotoryDocument)
	    {
	        Title = additinalNotoryDocument.Title;
	        Type = additinalNotoryDocument.Type;
	    }

	    public Guid Id { get; set; }

		public Guid NorotyRecordID { get; set; }

		public string Title { get; set; }

		public AdditionalDocumentType Type { get; set; }

		public virtual NotaryRecordDAO NotoryRecord { get; set; }

	} 
}
