namespace Torrelia.License.Interfaces
{
    /// <summary>
    /// Marker for a reply read from the DMZ; callers cast it to the concrete model.
    /// </summary>
    internal interface IResponse
    {
    }
}
