/*
 * Stores license text in per-user, per-assembly isolated storage, inside a directory named by the
 * inherited KEY. ReadFile and DeleteFile resolve KEY/path. WriteFile always writes KEY/(KEY +
 * FILENAME), and path appears only in its error message. Failures are rethrown as Exception with
 * the original as the inner exception.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace Torrelia.License.Models.LicenseStore
{
    internal class IsolatedStorage : SaveLicense
    {
        public override bool DeleteFile(string path)
        {
            try
            {
                // The store is scoped to the current user and the calling assembly's identity, and
                // it is disposed after each call.
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
                {
                    store.DeleteFile(Path.Combine(KEY, path));
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read license to " + path, ex);
            }
        }

        public override string ReadFile(string path)
        {
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
                {
                    // FileMode.Open throws if the file does not exist, and that error surfaces
                    // wrapped.
                    using (IsolatedStorageFileStream stream =
                        new IsolatedStorageFileStream(Path.Combine(KEY, path), FileMode.Open, store))
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read license to " + path, ex);
            }
        }

        public override void WriteFile(string path, string data)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
            {
                // Makes sure the KEY directory exists before the file is created; this succeeds if
                // it already exists.
                store.CreateDirectory(KEY);
                try
                {
                    using (Stream stream =
                        new IsolatedStorageFileStream(Path.Combine(KEY, (KEY + FILENAME)), FileMode.Create, store))
                    {
                        // WriteLine adds a line terminator, so a later ReadFile returns the data
                        // followed by a newline.
                        StreamWriter writer = new StreamWriter(stream);
                        writer.WriteLine(data);
                        // The writer is not disposed, so this Flush is what pushes the buffered
                        // text into the stream before it closes.
                        writer.Flush();
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to read license to " + path, ex);
                }
            }
        }
    }
}
