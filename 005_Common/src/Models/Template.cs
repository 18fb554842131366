/*
 * A document template with local and remote ids and update dates, plus its source, type and file
 * content.
 */
using Common.Enums;
using System;

namespace Common.Models
{
    public class Template
    {
        public Guid Id { get; set; }

        public Guid RemoteServerTemplateId { get; set; }

        public string Name { get; set; }

        public DateTime UpdateDate { get; set; }

        public DateTime RemoteUpdateDate { get; set; }

        public AddedTemplateSource TemplateSource { get; set; }

        public FileData FileData { get; set; }

        public TemplateType Type { get; set; }
    }
}
