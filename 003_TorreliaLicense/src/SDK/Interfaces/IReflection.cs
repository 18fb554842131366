namespace Torrelia.License.SDK.Interfaces
{
    /// <summary>
    /// Marker for types ReflectionHandler may find and instantiate.
    /// </summary>
    internal interface IReflection
    {
    }
}
