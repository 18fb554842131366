using LiteDB;
using System;

namespace Torrelia.License.DAL
{
    /// <summary>
    /// Each object will be stored in the Database
    /// </summary>
    public class LicensePropertyDB
    {
        /// <summary>
        /// LiteDB key. An Id of 0 lets LiteDB assign one on insert.
        /// </summary>
        [BsonId]
        public int Id { get; set; }

        /// <summary>
        ///  Property key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Property value
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Property usage
        /// </summary>
        public int Usage { get; set; }

        /// <summary>
        /// How often to reset to zero the Usage value
        /// </summary>
        public string ResetsEvery { get; set; }

        /// <summary>
        /// Start of the current usage period, set by LicenseParser. Usage is int.MinValue for
        /// properties that are not counted.
        /// </summary>
        public DateTime LastResetDateTime { get; set; }
    }
}
