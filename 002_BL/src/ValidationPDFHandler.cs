/*
 * Sends a PDF to a remote validation service as JSON holding the base64 content and the file name,
 * blocks until the reply arrives, and returns the service's parsed result.
 */
using Common.Interfaces;
using Common.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;


namespace BL
{
    public class ValidationPDFHandler : IValidationPDF
    {
        public PDFValidationResult ValidatePDF(byte[] pdf, string fileName)
        {
            // This default is returned unchanged when the service answers with a non-success
            // status, so IsValidetionProcessDone stays false.
            PDFValidationResult result = new PDFValidationResult() { IsValidetionProcessDone = false };

            using (HttpClient client = new HttpClient())
            {
                var requestObject = new
                {
                    Data = Convert.ToBase64String(pdf),
                    DataFileName = fileName
                };

                StringContent content = new StringContent(JsonConvert.SerializeObject(requestObject), Encoding.UTF8, "application/json");

                HttpResponseMessage message = client.PostAsync(Cache.ValidationApiURL ?? "", content).Result;

                if (message.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<PDFValidationResult>(message.Content.ReadAsStringAsync().Result);
                }
            }

            return result;
        }
    }
}
