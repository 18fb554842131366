/*
 * Declares lookups that return directory paths as strings: a per-record notary directory chosen by
 * Guid and FileMapperType, plus several fixed root directories.
 */
using System;
using Common.Enums;

namespace Common.Interfaces
{
    public interface IFilesPathMapper
    {
        /// <summary>
        /// Omitting the type yields FileMapperType.Base.
        /// </summary>
        string GetNotaryDirecrotyPath(Guid recordId, FileMapperType fileMapperType = FileMapperType.Base);

        string GetProfileSealDirectoryPath();

        string GetNotaryRecordRootPath();

        string GetTemplatesRootPath();

        string GetLicenseRootPath();

        string GetProfileSignatureDirectoryPath();
    }
}
