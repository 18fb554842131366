/*
 * Manages PDF templates whose metadata is kept through the data connector and whose bytes sit on
 * disk as one file named after the template id, inside a directory the path mapper gives for that
 * id. Every operation resolves the file through getTemplatePath, which also creates the directory,
 * so a record must carry its id before its path is built. Returned templates get FileData from
 * setTemplateData, holding the bytes, the path and a .pdf extension. Templates whose stored source
 * is Remote cannot be deleted.
 */
using Common.Enums;
using Common.Interfaces;
using Common.Interfaces.IDAL;
using Common.Models;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;

namespace BL
{
    public class TemplateHandler : ITemplate
    {
        private ITemplateDataConnector _templateDataConnector;
        private ILogs _log;
        private IFileSystem _fileSystem;
        private ISettings _settings;
        private IFilesPathMapper _filesPathMapper;

        public TemplateHandler(ITemplateDataConnector templateDataConnector, ILogs log, IFileSystem fileSystem, ISettings settings, IFilesPathMapper filesPathMapper)
        {
            _templateDataConnector = templateDataConnector;
            _log = log;
            _fileSystem = fileSystem;
            _settings = settings;
            _filesPathMapper = filesPathMapper;
        }

        /// <summary>
        /// The caller's Name, Type and bytes go into a fresh Template marked Manually. The database
        /// call runs before the file write because the path is built from newTemplate.Id, which is
        /// also copied back onto the caller's object.
        /// </summary>
        public Template CreateTempalte(Template template)
        {
            Template newTemplate = new Template
            {
                Name = template.Name,
                TemplateSource = AddedTemplateSource.Manually,
                UpdateDate = DateTime.Now,
                Type = template.Type
            };

            byte[] data = template.FileData.Bytes;

            _templateDataConnector.CreateTemplateInDb(newTemplate);

            template.Id = newTemplate.Id;

            string templatePath = getTemplatePath(newTemplate);

            _fileSystem.File.WriteAllBytes(templatePath, data);

            setTemplateData(newTemplate, data, templatePath);

            return newTemplate;
        }

        public void DeleteTempalte(Template sourceTemplate)
        {
            Template template = _templateDataConnector.ReadTemplateFromDb(sourceTemplate);

            // The stored record, not the caller's copy, decides the source, so Remote templates
            // are refused before anything is removed.
            if (template.TemplateSource == AddedTemplateSource.Remote)
            {
                throw new InvalidOperationException("Can't delete template from remote resource");
            }

            // The whole per-id directory is removed, not just the PDF. Because getTemplatePath
            // creates the directory when it is absent, the recursive Delete always finds it.
            string templatePath = getTemplatePath(template);
            templatePath = _fileSystem.Path.GetDirectoryName(templatePath);

            _templateDataConnector.DeleteTemplateFromDb(template);
            _fileSystem.Directory.Delete(templatePath, true);
        }

        public Template DuplicateTemplate(string name, Template sourceTemplate)
        {
            Template sourceTemplateFromDb = _templateDataConnector.ReadTemplateFromDb(sourceTemplate);

            Template newTemplate = new Template
            {
                Name = name,
                TemplateSource = AddedTemplateSource.Manually,
                UpdateDate = DateTime.Now,
                Type = sourceTemplateFromDb.Type
            };

            _templateDataConnector.CreateTemplateInDb(newTemplate);

            string newTemplatePath = getTemplatePath(newTemplate);
            string sourceTemplatePath = getTemplatePath(sourceTemplateFromDb);

            // The bytes are copied from the source's file at its id-based path. FileData is then
            // filled by reading the new file back.
            _fileSystem.File.WriteAllBytes(newTemplatePath, _fileSystem.File.ReadAllBytes(sourceTemplatePath));

            setTemplateData(newTemplate, _fileSystem.File.ReadAllBytes(newTemplatePath), newTemplatePath);

            return newTemplate;
        }

        public IEnumerable<Template> ReadTemplates(string name = "",
            SearchTemplateSource templateSource = SearchTemplateSource.Both)
        {
            return _templateDataConnector.ReadTemplatesFromDb(name, templateSource);
        }

        public Template ReadTemplate(Template template)
        {
            Template templateFromDb = _templateDataConnector.ReadTemplateFromDb(template);

            string path = getTemplatePath(templateFromDb);

            // A record with no file at its computed path makes ReadAllBytes throw, so reading
            // needs the database and the disk to agree.
            setTemplateData(templateFromDb, _fileSystem.File.ReadAllBytes(path), path);

            return templateFromDb;
        }

        private string getTemplatePath(Template template)
        {
            string dir = _filesPathMapper.GetNotaryDirecrotyPath(template.Id, FileMapperType.Templates);

            if (!_fileSystem.Directory.Exists(dir))
            {
                _fileSystem.Directory.CreateDirectory(dir); 
            }

            // For example, an Id of 42 yields the mapped directory plus 42.pdf.
            return _fileSystem.Path.Combine(dir, $"{template.Id}.pdf");
        }

        private static void setTemplateData(Template template, byte[] data, string path)
        {
            template.FileData = new FileData
            {
                Bytes = data,
                Extension = ".pdf",
                Path = path
            };
        }

        public void UpdateTemplate(Template template)
        {
            // Loading the stored record first keeps fields that are not copied below, such as
            // Type, TemplateSource and UpdateDate, at their stored values.
            Template storedTemplate = ReadTemplate(template);

            storedTemplate.FileData.Bytes = template.FileData.Bytes;
            storedTemplate.FileData.Extension = template.FileData.Extension;
            storedTemplate.FileData.Path = template.FileData.Path;
            storedTemplate.Name = template.Name;

            _templateDataConnector.UpdateTemplateOnDb(storedTemplate);

            // The path comes from the incoming template's Id, so the existing PDF for that id is
            // overwritten.
            string templatePath = getTemplatePath(template);
            _fileSystem.File.WriteAllBytes(templatePath, template.FileData.Bytes);
        }
    }
}
