/*
 * Passes file, folder, path, XML and zip calls straight to System.IO, XmlSerializer and ZipFile,
 * and PDF conversion to PDFConverter. It adds no checks and holds no state, so any exception from
 * those calls reaches the caller unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml.Serialization;

namespace FileHandler
{
    /// <summary>
    /// IFileHandler over System.IO: files, folders and paths as they are on disk, XML through
    /// XmlSerializer, zip through ZipFile, PDF conversion through PDFConverter.
    /// </summary>
    public class WindowsFileHandler : IFileHandler
    {
        public void WriteAllBytes(string path, byte[] bytes)
        {
            // File.WriteAllBytes creates the file or overwrites an existing one, but the folder in
            // the path must already exist.
            File.WriteAllBytes(path, bytes);
        }

        public byte[] ReadAllBytes(string path)
        {
            return File.ReadAllBytes(path);
        }

        public string ReadAllText(string path, Encoding encoding)
        {
            return File.ReadAllText(path, encoding);
        }

        public string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public void Copy(string sourceFileName, string destFileName)
        {
            // Without the overwrite flag File.Copy throws IOException when the target file exists;
            // the overload below with overwrite true replaces it instead.
            File.Copy(sourceFileName, destFileName);
        }

        public void Copy(string sourceFileName, string destFileName, bool overwrite)
        {
            File.Copy(sourceFileName, destFileName, overwrite);
        }

        public void DeleteFile(string path)
        {
            // File.Delete does nothing when the file itself is missing.
            File.Delete(path);
        }

        public void AppendAllText(string path, string msgLine)
        {
            File.AppendAllText(path, msgLine);
        }

        public void DeleteDirectory(string dirPath, bool includeContent)
        {
            // With includeContent false Directory.Delete throws IOException when the folder still
            // holds files or subfolders.
            Directory.Delete(dirPath, includeContent);
        }

        public void Move(string sourceFileName, string destFileName)
        {
            // File.Move throws IOException when the target file already exists.
            File.Move(sourceFileName, destFileName);
        }

        public void ConvertToPdf(string filePath, string targetPath)
        {
            PDFConverter.ConvertToPdf(filePath, targetPath);
        }

        public IEnumerable<string> EnumerateFiles(string path, string searchPattern)
        {
            // EnumerateFiles yields names lazily as they are read, while GetFiles below builds the
            // whole array first; both look only in the given folder, not its subfolders.
            return Directory.EnumerateFiles(path, searchPattern);
        }

        public string[] GetFiles(string diectoryPath, string searchPath)
        {
            return Directory.GetFiles(diectoryPath, searchPath);
        }

        public string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        public string GetFileNameWithoutExtension(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        public string GetFileExtension(string path)
        {
            return Path.GetExtension(path);
        }

        public bool IsPathContainsOnlyChars(string path)
        {
            // True when no character from Path.GetInvalidPathChars appears in the path; whether
            // the path exists is not checked, and a null path throws.
            return path.IndexOfAny(Path.GetInvalidPathChars()) < 0;
        }

        public string Combine(string path1, string path2)
        {
            // Path.Combine drops earlier parts when a later part is rooted, e.g. Combine("C:\\a",
            // "C:\\b") gives "C:\\b".
            return Path.Combine(path1, path2);
        }

        public string Combine(string path1, string path2, string path3)
        {
            return Path.Combine(path1, path2, path3);
        }

        public string Combine(string path1, string path2, string path3, string path4)
        {
            return Path.Combine(path1, path2, path3, path4);
        }

        public object ReadXMLData(string path, Type type)
        {
            // The type must be the one the XML was written with; the using block closes the file
            // even though the result is returned from inside it.
            var serializer = new XmlSerializer(type);
            using (var stream = File.OpenRead(path))
            {
                return serializer.Deserialize(stream);
            }
        }

        public void WriteXmldataByType(string path, Type type, object approvedSigners)
        {
            var serializer = new XmlSerializer(type);
            // File.Create empties an existing file before the new XML is written.
            using (var stream = File.Create(path))
            {
                serializer.Serialize(stream, approvedSigners);
            }
        }

        public string GetFullPath(string path)
        {
            return Path.GetFullPath(path);
        }

        public string GetTempPath()
        {
            return Path.GetTempPath();
        }

        public void ZipFileCreateFromDirectory(string sourceDirecroty, string zipFilePath)
        {
            // ZipFile.CreateFromDirectory throws IOException when the zip file already exists.
            ZipFile.CreateFromDirectory(sourceDirecroty, zipFilePath);
        }

        public void ZipFileExtractToDirectory(string zipSourceFilePath, string sourceDirecroty)
        {
            // ZipFile.ExtractToDirectory throws IOException when a file it would extract already
            // exists in the target folder.
            ZipFile.ExtractToDirectory(zipSourceFilePath, sourceDirecroty);
        }
    }
}
