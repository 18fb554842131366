using DAL.DAOs;
using DAL.Extensions;
using Common.Enums;
using Common.Interfaces;
using Common.Interfaces.IDAL;
using Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Connectors
{
    /// <summary>
    /// Reads and writes template rows. The template file itself lives on disk and is handled by
    /// the callers, so FileData is never filled here.
    /// </summary>
    public class TemplateDataConnector : ITemplateDataConnector
    {
        private readonly ILogs _log;
        private readonly INotaryDbContext _notoryDbContext;

        public TemplateDataConnector(ILogs log, INotaryDbContext notoryDbContext)
        {
            _log = log;
            _notoryDbContext = notoryDbContext;
        }

        /// <summary>
        /// Writes the generated Id back into the template, since callers name its folder and file
        /// by it.
        /// </summary>
        public void CreateTemplateInDb(Template template)
        {
            _log.Debug("Create template in DB: " + template.Name);
            TemplateDAO templateDAO = new TemplateDAO(template);

            _notoryDbContext.Templates.Add(templateDAO);
            _notoryDbContext.SaveChanges();
            // The context may live as long as the app, so nothing stays tracked after a save.
            _notoryDbContext.ChangeTracker.Clear();

            template.Id = templateDAO.Id;
        }

        /// <summary>
        /// Every column is written from the given template.
        /// </summary>
        public void UpdateTemplateOnDb(Template template)
        {
            _log.Debug("Update template in DB: " + template.Id);
            _notoryDbContext.Templates.Update(new TemplateDAO(template));
            _notoryDbContext.SaveChanges();
            _notoryDbContext.ChangeTracker.Clear();
        }

        /// <summary>
        /// Returns null when no row has the template's Id.
        /// </summary>
        public Template ReadTemplateFromDb(Template template)
        {
            _log.Debug("Read template from DB: " + template.Id);
            return _notoryDbContext.Templates.FirstOrDefault(x => x.Id == template.Id).ToTemplate();
        }

        /// <summary>
        /// Finds the local copy of a remote template, or null when it was never stored.
        /// </summary>
        public Template GetTemplateFromDb(TemplateResponse template)
        {
            _log.Debug("Get template from DB by remote id: " + template.Id);
            Guid remoteServerTemplateId = Guid.Parse(template.Id);
            return _notoryDbContext.Templates.FirstOrDefault(x => x.RemoteServerTemplateId == remoteServerTemplateId).ToTemplate();
        }

        /// <summary>
        /// An empty name matches every template; Remote and Manually keep only templates of that
        /// source, any other value keeps all.
        /// </summary>
        public IEnumerable<Template> ReadTemplatesFromDb(string templateName = "", SearchTemplateSource searchTemplateSource = SearchTemplateSource.Both)
        {
            _log.Debug($"Read templates from DB: name [{templateName}], source {searchTemplateSource}");
            IQueryable<TemplateDAO> templates = _notoryDbContext.Templates;

            if (!String.IsNullOrWhiteSpace(templateName))
            {
                templates = templates.Where(x => x.Name.Contains(templateName));
            }

            if (searchTemplateSource == SearchTemplateSource.Remote)
            {
                templates = templates.Where(x => x.TemplateSource == AddedTemplateSource.Remote);
            }
            else if (searchTemplateSource == SearchTemplateSource.Manually)
            {
                templates = templates.Where(x => x.TemplateSource == AddedTemplateSource.Manually);
            }

            return templates.ToList().Select(x => x.ToTemplate()).ToList();
        }

        public void DeleteTemplateFromDb(Template localTemplate)
        {
            _log.Debug("Delete template from DB: " + localTemplate.Id);
            TemplateDAO templateDAO = _notoryDbContext.Templates.FirstOrDefault(x => x.Id == localTemplate.Id);

            if (templateDAO != null)
            {
                _notoryDbContext.Templates.Remove(templateDAO);
                _notoryDbContext.SaveChanges();
                _notoryDbContext.ChangeTracker.Clear();
            }
        }
    }
}
