/*
 * Declares template operations for callers: listing with optional name and source filters, single
 * reads, duplication under a new name, create, update and delete.
 */
using System.Collections.Generic;
using Common.Enums;
using Common.Models;

namespace Common.Interfaces
{
    public interface ITemplate
    {
        IEnumerable<Template> ReadTemplates(string name = "", SearchTemplateSource templateSource = SearchTemplateSource.Both);

        Template ReadTemplate(Template template);

        Template DuplicateTemplate(string name, Template sourceTemplate);

        void DeleteTempalte(Template sourceTemplate);

        Template CreateTempalte(Template template);

        void UpdateTemplate(Template template);
    }
}
