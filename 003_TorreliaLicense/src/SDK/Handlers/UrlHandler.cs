/*
 * Builds and checks URLs. CreateUrl merges arguments into the existing query, and a repeated key
 * overwrites the old value, so "?a=1" with a=2 and b=3 gives "?a=2&b=3". IsValidUrl also accepts
 * relative forms, so it rejects only strings that cannot be parsed.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace Torrelia.License.SDK.Handlers
{
    internal static class UrlHandler
    {
        internal static string CreateUrl(string baseUrl, Dictionary<string, string> args)
        {
            UriBuilder uriBuilder = new UriBuilder(baseUrl);
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);
            foreach (var arg in args)
            {
                query[arg.Key] = arg.Value;
            }
            uriBuilder.Query = query.ToString();
            return uriBuilder.ToString();
        }

        internal static bool IsValidUrl(this string url)
        {
            return Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out var _);
        }
    }
}
