/*
 * Stores the license as a string value under the "torrelia" subkey of HKEY_CURRENT_USER, using its
 * own KEY and FILENAME constants. WriteFile always sets the value "torrelia.lic" and ignores every
 * error. ReadFile looks up the value named by the file-name part of path and returns an empty
 * string on any error. DeleteFile blanks the value, then deletes the value named by path.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace Torrelia.License.Models.LicenseStore
{
    internal class RegistryStorage : SaveLicense
    {
        private const string KEY = "torrelia";
        private const string FILENAME = ".lic";

        public override bool DeleteFile(string path)
        {
            try
            {
                // Overwrites the stored value with an empty string before deletion. DeleteValue
                // throws when no value has that name, and the error is rethrown wrapped.
                WriteFile(path, string.Empty);

                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KEY, true))
                {
                    key.DeleteValue(path);
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to delete license to " + path, ex);
            }
        }

        public override string ReadFile(string path)
        {
            try
            {
                // A missing subkey makes OpenSubKey return null, and the resulting exception is
                // caught below, giving an empty string.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KEY))
                {
                    // Only the last path segment is used, so a path ending in \torrelia.lic reads
                    // the value "torrelia.lic". A missing value gives null.
                    object value = key.GetValue(Path.GetFileName(path));
                    return value as string;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public override void WriteFile(string path, string data)
        {
            try
            {
                // Opens the subkey for writing, creating it first if needed.
                RegistryKey key = Registry.CurrentUser.CreateSubKey(KEY, RegistryKeyPermissionCheck.ReadWriteSubTree);
                key.SetValue("torrelia.lic", data);
                key.Close();
            }
            catch
            {
            }
        }
    }
}
