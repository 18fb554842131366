/*
 * Base class for license storage. Subclasses read, write and delete data at a given path, and may
 * override the default KEY and FILENAME values.
 */
using Torrelia.License.SDK.Interfaces;
using System.Net.NetworkInformation;

namespace Torrelia.License.Models
{
    internal abstract class SaveLicense: IReflection
    {
        private string _key = "torrelia";
        private string _filename = ".lic";
        public virtual string KEY => _key;
        public virtual string FILENAME => _filename;
        public abstract string ReadFile(string path);
        public abstract bool DeleteFile(string path);
        public abstract void WriteFile(string path, string data);
    }
}
