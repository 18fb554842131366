/*
 * Stores the license as a plain file. DeleteFile returns false when the file is absent and true
 * after deleting it. ReadFile reads the whole file at path. WriteFile treats path as a directory
 * and writes KEY + FILENAME inside it. Failures are rethrown as Exception with the original as the
 * inner exception.
 */
using System;
using System.IO;

namespace Torrelia.License.Models.LicenseStore
{
    internal class LocalStorage : SaveLicense
    {
        public override bool DeleteFile(string path)
        {
            bool isDeleted = false;
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                    isDeleted = true;
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to delete license to " + path, ex);
                }
            }

            return isDeleted;
        }

        public override string ReadFile(string path)
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read license to " + path, ex);
            }
        }

        public override void WriteFile(string path, string data)
        {
            try
            {
                // Creates or overwrites the file, adding no trailing newline, unlike the
                // isolated-storage version.
                File.WriteAllText(Path.Combine(path, (KEY + FILENAME)), data);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to write license to " + path, ex);
            }
        }
    }
}
