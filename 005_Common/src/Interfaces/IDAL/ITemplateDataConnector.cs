/*
 * Declares storage operations for Template records: create, update, delete, single reads by
 * Template or by TemplateResponse, and a filtered listing.
 */
using System.Collections.Generic;
using Common.Enums;
using Common.Models;

namespace Common.Interfaces.IDAL
{
    public interface ITemplateDataConnector
    {
        void CreateTemplateInDb(Template template);

        void UpdateTemplateOnDb(Template template);

        Template ReadTemplateFromDb(Template template);

        Template GetTemplateFromDb(TemplateResponse template);

        /// <summary>
        /// Both filters are optional; with no arguments the call passes an empty name and
        /// SearchTemplateSource.Both.
        /// </summary>
        IEnumerable<Template> ReadTemplatesFromDb(string templateName = "", SearchTemplateSource searchTemplateSource = SearchTemplateSource.Both);

        void DeleteTemplateFromDb(Template localTemplate);
    }
}
