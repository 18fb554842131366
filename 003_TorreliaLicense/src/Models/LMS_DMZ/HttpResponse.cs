/*
 * Response wrapper that holds only the HTTP status code, which Manager.Init compares with 200 OK.
 */
namespace Torrelia.License.Models.LMS_DMZ
{
    internal class HttpResponse : Interfaces.IResponse
    {
        internal System.Net.HttpStatusCode HttpStatusCode { get; set; }
    }
}
