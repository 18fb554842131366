namespace Torrelia.License.Interfaces
{
    /// <summary>
    /// Marker for a body posted to the DMZ as JSON.
    /// </summary>
    internal interface IRequest
    {
    }
}
