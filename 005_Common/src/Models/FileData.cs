/*
 * File content as bytes, with its path and extension, reused by many models.
 */
namespace Common.Models
{
    public class FileData
    {
        public string Path { get; set; }

        public string Extension { get; set; }

        public byte[] Bytes { get; set; }
    }
}
