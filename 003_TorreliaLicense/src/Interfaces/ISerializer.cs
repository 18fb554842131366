/*
 * Text serialization contract: Serialize writes any object and Deserialize<T> reads one back.
 */
namespace Torrelia.License.Interfaces
{
    internal interface ISerializer
    {
        T Deserialize<T>(string content);

        string Serialize(object obj);
    }
}
