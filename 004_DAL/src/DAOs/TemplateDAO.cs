/*
 * Table row for a template. Unlike the other DAOs, its constructor copies Id from the domain
 * model, so a saved template keeps the identity it already had.
 */
using Common.Enums;
using Common.Models;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.DAOs
{
	[Table("Template")]
	public class TemplateDAO
	{
		public TemplateDAO()
		{
			
		}

		public TemplateDAO(Template template)
		{
			// A null template yields a row with every property left at its default instead of
			// throwing.
			if (template == null)
			{
				return;
			}

			RemoteServerTemplateId = template.RemoteServerTemplateId;
			Id = template.Id;
			Name = template.Name;
			UpdateDate = template.UpdateDate;
			RemoteUpdateDate = template.RemoteUpdateDate;
			TemplateSource = template.TemplateSource;
			Type = template.Type;
		}
		
		public Guid Id { get; set; }

		public Guid RemoteServerTemplateId { get; set; }

		public string Name { get; set; }

		public DateTime UpdateDate { get; set; }

		public DateTime RemoteUpdateDate { get; set; }

		public AddedTemplateSource TemplateSource { get; set; }

		public TemplateType Type { get; set; }
	} 
}
