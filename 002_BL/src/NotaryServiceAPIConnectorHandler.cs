/*
 * Keeps a notary's document templates in sync with a remote notary service and asks that service
 * for license status, prices and languages. The constructor fills the static Cache.NotaryNumber
 * from user settings when it is empty, and every later call reads the number from there. The
 * license, price and language calls first run validateNotaryID, which compares that number with
 * the one in the subject of Cache.Certificate. The template calls send the trimmed number as a
 * token without that check. Template sync downloads the remote list, creates or refreshes local
 * database records and PDF files, then removes remote-sourced records that are no longer listed
 * and template folders that have no record. Each HTTP call blocks on .Result and reports a
 * non-success status through an out errorMessage rather than an exception.
 */
using Common.Interfaces;
using Common.Interfaces.IDAL;
using Common.Models;
using Common.Enums;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Net.Http;
using Newtonsoft.Json;
using System.IO;

namespace BL
{
    public class NotaryServiceAPIConnectorHandler : INotaryServiceAPIConnector
    {
        private ILogs _log;
        private ISettings _settings;
        private ITemplateDataConnector _templatesConnector;
        private IFilesPathMapper _filesPathMapper;
        private IFileSystem _fileSystem;

        public NotaryServiceAPIConnectorHandler(ILogs logger, ISettings settings, ITemplateDataConnector templatesConnector, IFilesPathMapper filesPathMapper, IFileSystem fileSystem)
        {
            _log = logger;
            _settings = settings;
            _templatesConnector = templatesConnector;
            _filesPathMapper = filesPathMapper;
            _fileSystem = fileSystem;

            // Cache.NotaryNumber is static, so only a construction that finds it empty reads user
            // settings; later instances reuse the stored value.
            if (string.IsNullOrEmpty(Cache.NotaryNumber))
            {
                UserSettings settingData = _settings.ReadUserSettingsDB();
                // A null settings record and a null license number both store an empty string, and
                // validateNotaryID then returns false until the number is set.
                if(settingData?.LicenseNumber == null)
                {
                    Cache.NotaryNumber = "";
                }
                else
                {
                    Cache.NotaryNumber = settingData.LicenseNumber;
                }
                
            }
        }

        /// <summary>
        /// Runs three passes in order: refresh each remote template locally, delete local
        /// remote-sourced records missing from the remote list, then delete template folders that
        /// have no record of any source. Any error in the first pass returns at once with
        /// errorMessage set, leaving earlier templates processed and AllTemplatesAreReady
        /// unchanged.
        /// </summary>
        public void ReadAndUpdateTemplates(out string errorMessage)
        {
            errorMessage = string.Empty;

            // On an HTTP failure this returns an empty list, not null, so it is the error message
            // that stops the run; null comes only from a response body that deserializes to null.
            List<TemplateResponse> templatesFromNotaryRemote = getAllTemplatesFromNotaryServer(out errorMessage);
            if (templatesFromNotaryRemote != null)
            {
                _log.Debug($"getAllTemplatesFromNotaryServer: found {templatesFromNotaryRemote.Count} records");
            }
            else
            {
                _log.Debug($"getAllTemplatesFromNotaryServer: no record found");
            }

            if (!String.IsNullOrEmpty(errorMessage) || templatesFromNotaryRemote == null)
            {
                return;
            }

            // Each remote entry is looked up in the database by the connector; a missing one is
            // created first, so the two checks below always have a local record to work on.
            foreach (var notaryTemplateTOCheck in templatesFromNotaryRemote)
            {
                var existingLocalTemplate = _templatesConnector.GetTemplateFromDb(notaryTemplateTOCheck);
                if (existingLocalTemplate == null)
                {
                    // The full template, including its PDF bytes, is fetched from the server, then
                    // stored as a new record and file; a failed fetch returns null with
                    // errorMessage set, and the run stops here.
                    existingLocalTemplate = addUpdateTemplateFromRemote(notaryTemplateTOCheck, out errorMessage);
                    if (!String.IsNullOrEmpty(errorMessage))
                    {
                        return;
                    }
                }

                // A record whose folder Cache.RootFilePath/Templates/<Id> is gone gets its file
                // downloaded again, even when the update dates show no change.
                if (!Directory.Exists(Path.Combine(Cache.RootFilePath, "Templates", existingLocalTemplate.Id.ToString()))){
                    this.updateExistingTemplate(notaryTemplateTOCheck.Id, existingLocalTemplate, out errorMessage);
                    if (!String.IsNullOrEmpty(errorMessage))
                    {
                        return;
                    }
                }

                // Only a strictly newer server date triggers a download; equal dates are skipped.
                // A record whose server date is older locally is refreshed, and its
                // RemoteUpdateDate is then set to the server's value.
                if (existingLocalTemplate.RemoteUpdateDate < notaryTemplateTOCheck.UpdateDate)
                {
                    updateExistingTemplate(notaryTemplateTOCheck.Id, existingLocalTemplate, out errorMessage);
                    if (!String.IsNullOrEmpty(errorMessage))
                    {
                        return;
                    }
                }
            }

            // Only records sourced from the remote server are checked here, so templates added
            // locally are never removed by this pass.
            var localTemplateIDsToCheck = _templatesConnector.ReadTemplatesFromDb(searchTemplateSource: SearchTemplateSource.Remote).ToList();
            foreach (var templateToCheck in localTemplateIDsToCheck)
            {
                // The remote Id is a string and is matched against Guid.ToString(), which yields
                // the lowercase hyphenated "D" form, so only remote Ids in that exact form count
                // as present.
                var checkIfExistsInRemote = templatesFromNotaryRemote.FirstOrDefault(x => x.Id == templateToCheck.RemoteServerTemplateId.ToString());
                if (checkIfExistsInRemote == null)
                {
                    deleteTemplateFromDbAndFile(templateToCheck);
                }
            }

            // This pass checks against records of both sources, so a folder survives whenever any
            // record, local or remote, has its Id.
            var directoryTemplatesIds = Directory.GetDirectories(Path.Combine(Cache.RootFilePath, "Templates"));
            var localTemplateIDsToCheckForDirectories = _templatesConnector.ReadTemplatesFromDb(searchTemplateSource:SearchTemplateSource.Both).ToList();
            foreach (var directoryIdToCheck in directoryTemplatesIds)
            {
                string dirName = new DirectoryInfo(directoryIdToCheck).Name;
                // Both sides are upper-cased, so a folder named in upper or lower case still
                // matches its record.
                var checkIfExistsInLocalTemplates = localTemplateIDsToCheckForDirectories.FirstOrDefault(x => x.Id.ToString("D").ToUpper() == dirName.ToUpper());
                if (checkIfExistsInLocalTemplates == null)
                {
                    // Every folder under Templates without a record must be named as a GUID, or
                    // the Guid constructor throws out of this method.
                    deleteTemplateDirectory(new Guid(dirName));
                }
            }
            // Set only when all three passes finish without an early return.
            Cache.AllTemplatesAreReady = true;
            _log.Debug($"ReadAndUpdateTemplates: all templates was downloaded");
        }

        /// <summary>
        /// Returns false both when validation fails, with errorMessage left empty, and on an HTTP
        /// failure, with errorMessage set, so callers tell the two apart by the message.
        /// </summary>
        public bool IsNotaryActive(out string errorMessage)
        {
            errorMessage = string.Empty;

            _log.Debug($"Try to validate Notary in Notary API, in URL " + Cache.NotaryApprovalApiURL);

            if (!validateNotaryID())
            {
                return false;
            }

            // A license number made of seven zeros skips the server call and counts as active.
            if( Cache.NotaryNumber == new string('0', 7))
            {
                return true;
            }

            using (HttpClient client = new HttpClient())
            {
                NotaryInfoRequest notaryInfoRequest = new NotaryInfoRequest();
                // Int32.Parse throws if the cached number is not all digits or does not fit in an
                // int, and the exception leaves this method.
                notaryInfoRequest.LicenseNumber = Int32.Parse(Cache.NotaryNumber);
                string postData = JsonConvert.SerializeObject(notaryInfoRequest);
                _log.Debug($"Check notary license number " + Cache.NotaryNumber);
                var contentData = new StringContent(postData, System.Text.Encoding.UTF8, "application/json");
                var response = client.PostAsync(Cache.NotaryApprovalApiURL + "/NotaryLicense", contentData).Result;

                if (response.IsSuccessStatusCode)
                {
                    _log.Debug("String async: " + response.Content.ReadAsStringAsync().Result);
                    // The body is read twice, once for the log and once for the result;
                    // Boolean.Parse accepts "true" or "false" in any case and throws on any other
                    // text.
                    return Boolean.Parse(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    errorMessage = string.Format("IsNotaryActive failed to get response from Notary service: {0}: {1}", response.StatusCode, response.ReasonPhrase);
                    _log.Error(errorMessage);
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns null with an empty errorMessage when validation fails, and null with a message
        /// when the server answers with an error status.
        /// </summary>
        public CalcCommonFixedPrices GetPrices(out string errorMessage)
        {
            errorMessage = string.Empty;

            if( !validateNotaryID())
            {
                return null;
            }

            using (HttpClient client = new HttpClient())
            {
                // The license number goes into the URL path of a GET request, unlike the JSON POST
                // bodies used elsewhere.
                var response = client.GetAsync(Cache.NotaryApprovalApiURL + "/NotaryLicense/GetPrices/" + Cache.NotaryNumber).Result;

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<CalcCommonFixedPrices>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    errorMessage = string.Format("GetPrices failed to get response from Notary service: {0}: {1}", response.StatusCode, response.ReasonPhrase);
                    _log.Error(errorMessage);
                    return null;
                }
            }
        }
        /// <summary>
        /// Follows the same pattern as GetPrices: null with an empty message when validation fails,
        /// null with a message on an error status.
        /// </summary>
        public Languages GetLanguages(out string errorMessage)
        {
            errorMessage = string.Empty;

            if (!validateNotaryID())
            {
                return null;
            }

            using (HttpClient client = new HttpClient())
            {
                var response = client.GetAsync(Cache.NotaryApprovalApiURL + "/NotaryLicense/GetLanguages/" + Cache.NotaryNumber).Result;

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<Languages>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    errorMessage = string.Format("GetLanguages failed to get response from Notary service: {0}: {1}", response.StatusCode, response.ReasonPhrase);
                    _log.Error(errorMessage);
                    return null;
                }
            }
        }
        /// <summary>
        /// Both numbers must be non-blank and exactly equal as strings; the certificate value is
        /// lower-cased, which changes nothing for a number made only of digits.
        /// </summary>
        private bool validateNotaryID()
        {
            var LicenseNumberFromCertificate = getNotaryLicenseIdFromCertificate();
            if (string.IsNullOrWhiteSpace(Cache.NotaryNumber))
            {
                _log.Warn($"Missing License Number in  settings");
                return false;
            }
            if (string.IsNullOrWhiteSpace(LicenseNumberFromCertificate) || Cache.NotaryNumber != LicenseNumberFromCertificate)
            {
                _log.Warn($"Notary license number in settings is not the Notary license number that show in certificate");
                _log.Warn($"Notary license id: {LicenseNumberFromCertificate}");
                _log.Warn($"Settings license number: {Cache.NotaryNumber}");
                _log.Warn($"Please make sure that there 2 values match each other");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The subject is split on commas, and the last part that contains "notary id" in any case
        /// is taken. That part is split on spaces and its last token kept, so a part " Notary ID
        /// 12345" yields "12345". A null certificate or a subject with no such part throws inside
        /// the try, and the method returns an empty string.
        /// </summary>
        private string getNotaryLicenseIdFromCertificate()
        {
            try
            {
                return Cache.Certificate.Subject.Split(',').LastOrDefault(x =>
                         x.ToLower().Contains("notary id")).ToLower().Split(' ').LastOrDefault().Trim();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private Template addUpdateTemplateFromRemote(TemplateResponse shortTemplate, out string errorMessage)
        {
            errorMessage = string.Empty;

            // The list entry lacks the file data, so the full template is fetched by its remote
            // Id.
            TemplateResponse fullTemplate = getFullTemplateFromRemote(shortTemplate.Id, out errorMessage);
            if (!String.IsNullOrEmpty(errorMessage))
            {
                return null;
            }

            // UpdateDate records the local time of the download, while RemoteUpdateDate keeps the
            // server's value for the date check in ReadAndUpdateTemplates; Guid.Parse throws if
            // the remote Id is not a GUID.
            Template newTemplate = new Template()
            {
                Name = fullTemplate.Name,
                UpdateDate = DateTime.Now,
                RemoteUpdateDate = fullTemplate.UpdateDate,
                RemoteServerTemplateId = Guid.Parse(fullTemplate.Id),
                TemplateSource = AddedTemplateSource.Remote,
                Type = fullTemplate.Type
            };

            _templatesConnector.CreateTemplateInDb(newTemplate);

            // newTemplate.Id is read only after CreateTemplateInDb, and the folder and the
            // <Id>.pdf file are both named by it.
            string directoryPath = _filesPathMapper.GetNotaryDirecrotyPath(newTemplate.Id, FileMapperType.Templates);
            _fileSystem.Directory.CreateDirectory(directoryPath);
            directoryPath = _fileSystem.Path.Combine(directoryPath, $"{newTemplate.Id}.pdf");
            _fileSystem.File.WriteAllBytes(directoryPath, fullTemplate.Data);

            return newTemplate;
        }

        /// <summary>
        /// Overwrites the template's PDF and then updates its record; if the file write throws, the
        /// record keeps its old RemoteUpdateDate, so the next sync tries the download again.
        /// </summary>
        private void updateExistingTemplate(string remoteTemplateId, Template localTemplate, out string errorMessage)
        {
            errorMessage = String.Empty;

            TemplateResponse remoteFullTemplate = getFullTemplateFromRemote(remoteTemplateId, out errorMessage);
            if (!String.IsNullOrEmpty(errorMessage))
            {
                return;
            }

            string directoryPath = _filesPathMapper.GetNotaryDirecrotyPath(localTemplate.Id, FileMapperType.Templates);
            directoryPath = _fileSystem.Path.Combine(directoryPath, $"{localTemplate.Id}.pdf");
            _fileSystem.File.WriteAllBytes(directoryPath, remoteFullTemplate.Data);

            localTemplate.Name = remoteFullTemplate.Name;
            localTemplate.RemoteUpdateDate = remoteFullTemplate.UpdateDate;
            localTemplate.UpdateDate = DateTime.Now;
            localTemplate.Type = remoteFullTemplate.Type;

            _templatesConnector.UpdateTemplateOnDb(localTemplate);
        }

        /// <summary>
        /// Returns null with errorMessage set on an error status; on success the result is whatever
        /// the body deserializes to.
        /// </summary>
        private TemplateResponse getFullTemplateFromRemote(string originalTemplateId, out string errorMessage)
        {
            TemplateResponse fullTemplate = null;
            errorMessage = string.Empty;

            using (HttpClient client = new HttpClient())
            {
                var request = new TemplateRequest();
                // Trim strips surrounding whitespace from the cached license number before it is
                // sent as the token.
                request.Token = Cache.NotaryNumber.Trim();
                request.TemplateId = originalTemplateId;
                string postData = JsonConvert.SerializeObject(request);
                _log.Debug("Read All Templates from Remote " + Cache.NotaryNumber);
                var contentData = new StringContent(postData, System.Text.Encoding.UTF8, "application/json");
                var response = client.PostAsync(Cache.NotaryApprovalApiURL + "/NotaryLicense/Template", contentData).Result;
                if (response.IsSuccessStatusCode)
                {
                    fullTemplate = JsonConvert.DeserializeObject<TemplateResponse>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    errorMessage = string.Format("Read Templates from remote failed: {0}: {1}",response.StatusCode, response.ReasonPhrase);
                    _log.Error(errorMessage);
                }
            }

            return fullTemplate;
        }




        /// <summary>
        /// Starts from an empty list so that a failed request returns an empty list together with
        /// the error message.
        /// </summary>
        private List<TemplateResponse> getAllTemplatesFromNotaryServer(out string errorMessage)
        {
            List<TemplateResponse> templatesFromNotary = new List<TemplateResponse>();
            errorMessage = string.Empty;

            using (HttpClient client = new HttpClient())
            {
                var request = new TemplateRequest();
                request.Token = Cache.NotaryNumber.Trim();
                string postData = JsonConvert.SerializeObject(request);
                _log.Debug("Read All Templates from Remote " + Cache.NotaryNumber);
                var contentData = new StringContent(postData, System.Text.Encoding.UTF8, "application/json");
                var response = client.PostAsync(Cache.NotaryApprovalApiURL + "/NotaryLicense/AllTemplates", contentData).Result;

                if (response.IsSuccessStatusCode)
                {
                    _log.Debug($"GetAllTemplatesFromServer: Successfully fetched templates");
                    templatesFromNotary = JsonConvert.DeserializeObject<List<TemplateResponse>>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    errorMessage = string.Format("GetAllTemplatesFromServer: Couldn't fetch templates: {0}: {1}", response.StatusCode, response.ReasonPhrase);
                    _log.Error(errorMessage);
                }

                return templatesFromNotary;
            }
        }





        /// <summary>
        /// The folder path is resolved before the record is deleted, and a missing folder is
        /// skipped, so a record whose files are already gone still gets removed.
        /// </summary>
        private void deleteTemplateFromDbAndFile(Template localTemplate)
        {
            var templateId = localTemplate.Id;
            var templateFileDirectory = _filesPathMapper.GetNotaryDirecrotyPath(templateId, FileMapperType.Templates);
            _templatesConnector.DeleteTemplateFromDb(localTemplate);

            if (_fileSystem.Directory.Exists(templateFileDirectory))
            {
                _fileSystem.Directory.Delete(templateFileDirectory, true);
            }
        }

        /// <summary>
        /// Removes only the folder and its contents recursively; there is no record to delete for a
        /// folder found without one.
        /// </summary>
        private void deleteTemplateDirectory(Guid templateId)
        {
            var templateFileDirectory = _filesPathMapper.GetNotaryDirecrotyPath(templateId, FileMapperType.Templates);

            if (_fileSystem.Directory.Exists(templateFileDirectory))
            {
                _fileSystem.Directory.Delete(templateFileDirectory, true);
            }
        }
    }
}
