using System;

namespace Torrelia.License.Models.LMS_DMZ
{
    /// <summary>
    /// Type of storage
    /// </summary>
    public enum SaveType
    {
        IsolatedStorage,

        Registry,

        LocalStorage
    }
}
