// Stand-in for the notary service, the PDF validation service and the licence servers (not the
// real services): the HTTP side. Notary routes answer from the data folder, the validation route
// checks the posted PDF's signatures, every licence route refuses with 403.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace NotaryServer
{
    /// <summary>
    /// HttpListener on http://127.0.0.1:{port}/. Routes (case-insensitive):
    /// POST /NotaryLicense, GET /NotaryLicense/GetPrices/{n}, GET /NotaryLicense/GetLanguages/{n},
    /// POST /NotaryLicense/AllTemplates, POST /NotaryLicense/Template, POST /ValidatePDF,
    /// anything under /LicenseActivation or /LicenseDMZ (403).
    /// </summary>
    public sealed class NotaryServerHost : IDisposable
    {
        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        private readonly HttpListener _listener = new HttpListener();
        private readonly NotaryData _data;

        public NotaryServerHost(string dataFolder, int port)
        {
            _data = new NotaryData(dataFolder);
            Address = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(Address + "/");
        }

        public string Address { get; }
        public string NotaryApiUrl => Address;
        public string ValidationApiUrl => Address + "/ValidatePDF";
        public string LicenseActivationApiUrl => Address + "/LicenseActivation";
        public string LicenseDmzUrl => Address + "/LicenseDMZ";

        public void Start()
        {
            _listener.Start();
            Task.Run(acceptLoop);
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
        }

        private async Task acceptLoop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => handle(context));
            }
        }

        private void handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string method = context.Request.HttpMethod.ToUpperInvariant();
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                string[] parts = path.Trim('/').Split('/');
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                Console.WriteLine($"{DateTime.Now:HH:mm:ss} {method} {path}");

                if (same(parts[0], "LicenseActivation") || same(parts[0], "LicenseDMZ"))
                {
                    // The licence checks stay in force: no activation, no licence, ever.
                    write(response, 403, "\"NoLicense\"");
                }
                else if (same(parts[0], "ValidatePDF") && parts.Length == 1 && method == "POST")
                {
                    ValidationRequest request = JsonSerializer.Deserialize<ValidationRequest>(body, Json);
                    byte[] pdf = request?.Data == null ? null : Convert.FromBase64String(request.Data);
                    if (pdf == null || pdf.Length == 0)
                    {
                        write(response, 400, "\"Empty PDF\"");
                    }
                    else
                    {
                        writeJson(response, PdfSignatureValidator.Validate(pdf));
                    }
                }
                else if (same(parts[0], "NotaryLicense"))
                {
                    handleNotary(response, method, parts, body);
                }
                else
                {
                    write(response, 404, "");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                try { write(response, 500, ""); } catch (Exception) { }
            }
        }

        private void handleNotary(HttpListenerResponse response, string method, string[] parts, string body)
        {
            if (parts.Length == 1 && method == "POST")
            {
                NotaryInfoRequest request = JsonSerializer.Deserialize<NotaryInfoRequest>(body, Json);
                Notary notary = _data.FindNotary(request.LicenseNumber.ToString());
                write(response, 200, (notary != null && notary.Active) ? "true" : "false");
                return;
            }

            if (parts.Length == 3 && method == "GET" && (same(parts[1], "GetPrices") || same(parts[1], "GetLanguages")))
            {
                Notary notary = _data.FindNotary(parts[2]);
                if (notary == null)
                {
                    write(response, 404, "\"Unknown notary\"");
                }
                else if (same(parts[1], "GetPrices"))
                {
                    writeJson(response, _data.ReadPrices());
                }
                else
                {
                    writeJson(response, _data.LanguagesOf(notary));
                }
                return;
            }

            if (parts.Length == 2 && method == "POST" && (same(parts[1], "AllTemplates") || same(parts[1], "Template")))
            {
                TemplateRequest request = JsonSerializer.Deserialize<TemplateRequest>(body, Json);
                Notary notary = _data.FindNotary(request?.Token);
                if (notary == null || !notary.Active)
                {
                    write(response, 403, "\"Notary not active\"");
                }
                else if (same(parts[1], "AllTemplates"))
                {
                    writeJson(response, _data.ListTemplates());
                }
                else
                {
                    TemplateItem template = _data.ReadTemplate(request.TemplateId);
                    if (template == null)
                    {
                        write(response, 404, "\"Unknown template\"");
                    }
                    else
                    {
                        writeJson(response, template);
                    }
                }
                return;
            }

            write(response, 404, "");
        }

        private static bool same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        private static void writeJson(HttpListenerResponse response, object value)
        {
            write(response, 200, JsonSerializer.Serialize(value, value.GetType()));
        }

        private static void write(HttpListenerResponse response, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
