/*
 * Date helpers. GetDateTime takes the current time from the Date header of a web response.
 * ConvertToDateTime turns a stored value into a DateTime, falling back to the current culture's
 * date patterns.
 */
using System;
using System.Globalization;
using System.Net;

namespace Torrelia.License.Models.Times
{
    internal class TimeHandler
    {
        /// <summary>
        /// Waits at most 1000 ms for the response. On timeout, network error or an unparsable
        /// header, it falls back to the local clock through DateTime.UtcNow.
        /// </summary>
        public static DateTime GetDateTime()
        {
            try
            {
                var myHttpWebRequest = (HttpWebRequest)WebRequest.Create("https://www.google.com");
                myHttpWebRequest.Timeout = 1000;
                using (WebResponse response = myHttpWebRequest.GetResponse())
                {
                    string todaysDates = response.Headers["date"];
                    return DateTime.Parse(todaysDates);
                }
            }
            catch
            {
                return DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Returns true with the converted value on success. Convert.ToDateTime handles DateTime
        /// objects and current-culture strings, and gives DateTime.MinValue for null, which also
        /// returns true. If it throws, the value's text is matched against every current-culture
        /// date-time pattern. If that also fails, result is default and the method returns false.
        /// </summary>
        public static bool ConvertToDateTime(object dateTime, Action<string> debudLogger, Action<string> errorLogger, out DateTime result)
        {
            try
            {
                debudLogger("Torrelia.License |  in ConvertToDateTime");
                result = Convert.ToDateTime(dateTime);
                return true;
            }
            catch
            {
                try
                {
                    debudLogger("Torrelia.License | Failed to parse by Convert.ToDateTime");
                    string[] patterns = CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns();
                    debudLogger($"Torrelia.License | Parse by patterns , total foramts {patterns.Length}");
                    if (DateTime.TryParseExact(
                        dateTime.ToString(),
                        patterns,
                        CultureInfo.CurrentCulture,
                        DateTimeStyles.None,
                        out result
                    ))
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    errorLogger($"Torrelia.License |Fail to parse {dateTime} | {ex}");
                    result = default(DateTime);
                }



                return false;
            }



        }
    }
}
