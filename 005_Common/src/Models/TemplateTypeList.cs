/*
 * Groups the templates of one TemplateType together with that type's description.
 */
using Common.Enums;
using Common.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Common.Models
{
    public class TemplateTypeList
    {
        public string Description { get; set; }
        public TemplateType Type { get; set; }
        public IEnumerable<Template> Templates { get; set; }

        public TemplateTypeList(TemplateType templateType, IEnumerable<Template> templates)
        {
            Type = templateType;
            Description = templateType.GetDescription();
            // Where is lazy: the filter reruns over the passed sequence on every enumeration, so
            // later changes to that sequence show up here.
            Templates = templates.Where(x => x.Type == templateType);
        }

        public TemplateTypeList()
        {
        }
    }
}
