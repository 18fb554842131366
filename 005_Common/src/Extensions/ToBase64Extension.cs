/*
 * Base64-encodes bytes; null gives an empty string, and so does an empty array.
 */
namespace Common.Extensions
{
    public static class ToBase64Extension
    {
        public static string ToBase64(this byte[] data)
        {
            if (data == null)
            {
                return "";
            }
            return System.Convert.ToBase64String(data);
        }
    }
}
