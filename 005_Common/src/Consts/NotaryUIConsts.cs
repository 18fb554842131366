/*
 * Shared string constants for UI element names and ids, a PDF image id prefix, a date format, a
 * template name and database file names.
 */
namespace Common.Consts
{
    public static class NotaryUIConsts
    {
        public const string STAMP_UI_ELEM_NAME = "previewPicture";
        public const string SIG_UI_ELEM_NAME = "sigImage";
        public const string STAMP_UI_ELEM_UID = "stampUnique";
        public const string SIG_UI_ELEM_UID = "sigUnique";
        public const string PDF_IMAGE_UID = "Image_";
        /// <summary>
        /// Quoted slashes stay literal under any culture's date separator.
        /// </summary>
        public const string DATE_TIME_SHORT_FORMAT = "dd'/'MM'/'yyyy";

        public const string VERY_FIRST_TEMPLATE_NAME = "אימות חתימה - 2 חותמים";
        public const string DB_FILE_NAME_OLD = "Notory.db";
        public const string DB_FILE_NAME_NEW = "Notary.db";
    }
}
