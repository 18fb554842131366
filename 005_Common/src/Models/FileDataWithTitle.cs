/*
 * Same fields as FileData plus a title, all in one class.
 */
namespace Common.Models
{
    public class FileDataWithTitle
    {
        public string Title { get; set; }

        public string Path { get; set; }

        public string Extension { get; set; }

        public byte[] Bytes { get; set; }
    }
}
