/*
 * Starts LibreOffice in headless mode to convert a file to PDF, and declares the file-handler
 * contract and a type enum that selects handler kinds. ConvertToPdf builds the soffice command
 * line from two paths, each passed through QuoteArgument, and blocks until the process ends.
 * IFileHandler groups file, directory, path, XML, zip and PDF operations behind one interface, so
 * callers such as the logger depend on the interface rather than on the file system.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace FileHandler
{
    public class PDFConverter
    {
        public static void ConvertToPdf(string filePath, string targetPath)
        {
            // WaitForExit makes the call synchronous: it returns only after the soffice process
            // has finished.
            Process p = Process.Start("C:\\Program Files\\LibreOffice\\program\\soffice.exe", "--headless --convert-to pdf " + QuoteArgument(filePath) + " --outdir " + QuoteArgument(targetPath));
            p.WaitForExit();
        }

        /// <summary>
        /// Wraps a path in double quotes so that spaces stay in one argument; null becomes an empty
        /// quoted argument.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value == null)
            {
                return "\"\"";
            }

            // Embedded quotes are removed so the value cannot close the quoted argument early.
            // Trailing backslashes are trimmed because Windows argument parsing reads a backslash
            // before the closing quote as escaping it, so C:\out\ becomes "C:\out".
            value = value.Replace("\"", string.Empty).TrimEnd('\\');
            return "\"" + value + "\"";
        }
    }

    public enum FileType
    {
        /// <summary>
        /// Zero is the default of an unset FileType field.
        /// </summary>
        NoSet = 0,
        WindowsFileHandler = 1,
        EncryptFileHandler = 2,
    }

    /// <summary>
    /// Combine overloads join two, three or four path segments.
    /// </summary>
    public interface IFileHandler
    {
        void WriteAllBytes(string path, byte[] bytes);
        byte[] ReadAllBytes(string path);
        string ReadAllText(string path, System.Text.Encoding encoding);
        string ReadAllText(string path);
        bool Exists(string path);
        bool DirectoryExists(string path);
        void Copy(string sourceFileName, string destFileName);
        void Copy(string sourceFileName, string destFileName, bool overwrite);
        void DeleteFile(string path);
        void AppendAllText(string path, string msgLine);
        void DeleteDirectory(string dirPath, bool includeContent);
        void Move(string sourceFileName, string destFileName);
        void ConvertToPdf(string filePath, string targetPath);
        IEnumerable<string> EnumerateFiles(string path, string searchPattern);
        string[] GetFiles(string diectoryPath, string searchPath);
        string GetDirectoryName(string path);
        void CreateDirectory(string path);
        string GetFileName(string path);
        string GetFileNameWithoutExtension(string path);
        string GetFileExtension(string path);
        bool IsPathContainsOnlyChars(string path);
        string Combine(string path1, string path2);
        string Combine(string path1, string path2, string path3);
        string Combine(string path1, string path2, string path3, string path4);
        object ReadXMLData(string path, Type type);
        void WriteXmldataByType(string path, Type type, object approvedSigners);
        string GetFullPath(string path);
        string GetTempPath();
        void ZipFileCreateFromDirectory(string sourceDirecroty, string zipFilePath);
        void ZipFileExtractToDirectory(string zipSourceFilePath, string sourceDirecroty);
    }
}
