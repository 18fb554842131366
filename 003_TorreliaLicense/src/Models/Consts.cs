/*
 * Holds the fixed key names used by this library. The first seven take their text from nameof, so
 * each equals its own property name; for example, LicenseTimes is "LicenseTimes". The last five
 * are lowercase literals with internal setters, so code in this assembly can change them at
 * runtime.
 */
namespace Torrelia.License.Models
{
    internal static class Consts
    {
        public static string LicenseProperties { get; } = nameof(LicenseProperties);

        public static string LicenseTimes { get; } = nameof(LicenseTimes);

        public static string LicenseSettings { get; } = nameof(LicenseSettings);

        public static string UserMachineLicense { get; } = nameof(UserMachineLicense);

        public static string CreationTime { get; } = nameof(CreationTime);

        public static string ExpirationTime { get; } = nameof(ExpirationTime);

        public static string UserInfo { get; } = nameof(UserInfo);

        public static string Id { get; internal set; } = "id";

        public static string Company { get; internal set; } = "company";

        public static string Email { get; internal set; } = "email";

        public static string Name { get; internal set; } = "name";

        public static string Phone { get; internal set; } = "phone";
    }
}
