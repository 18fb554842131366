/*
 * Wraps Newtonsoft.Json for ISerializer. Serialize writes DateTime values in Microsoft's
 * /Date(...)/ form, while Deserialize uses default settings.
 */
using Torrelia.License.Interfaces;
using Torrelia.License.SDK.Enums;
using Newtonsoft.Json;

namespace Torrelia.License.Handlers
{
    internal class JsonHandler : ISerializer
    {
        public T Deserialize<T>(string content)
        {
            return JsonConvert.DeserializeObject<T>(content);
        }

        public string Serialize(object obj)
        {
            var settings = new JsonSerializerSettings() { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat };
            return JsonConvert.SerializeObject(obj, settings);
        }
    }
}
