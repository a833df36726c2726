/*
 * Checks a candidate install folder in a fixed order, text checks first and then drive checks, and
 * returns the first failure with an English reason. Paths that start with two slashes are decided
 * by NetworkAllowed alone, before the absolute-path and drive checks.
 */
using EmbeddedUI.Models;
using System;
using System.IO;

namespace EmbeddedUI.Services
{
    /// <summary>
    /// Accepts only full, well-formed paths, and network, read-only or removable locations only
    /// where their flag allows them.
    /// </summary>
    public class InstallFolderValidator : IInstallFolderValidator
    {
        public InstallFolderValidator(bool networkAllowed = false, bool readonlyAllowed = false, bool removableAllowed = false)
        {
            NetworkAllowed = networkAllowed;
            ReadonlyAllowed = readonlyAllowed;
            RemovableAllowed = removableAllowed;
        }

        public bool NetworkAllowed { get; }

        public bool ReadonlyAllowed { get; }

        public bool RemovableAllowed { get; }

        public ValidationResult ValidatePath(string folderPath)
        {
            // Whitespace-only text counts as empty.
            if (string.IsNullOrWhiteSpace(folderPath) || folderPath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return new ValidationResult(false, "The path is empty or malformed.");
            }
            // A path starting with two slashes of either kind is taken as a network share; when
            // allowed, it is accepted without the later drive checks, so \\server\share passes
            // with NetworkAllowed set.
            if (folderPath.StartsWith(@"\\") || folderPath.StartsWith("//"))
            {
                return NetworkAllowed ? new ValidationResult(true) : new ValidationResult(false, "Network locations are not allowed.");
            }
            // Relative paths and drive-relative ones such as C:folder are rejected, because
            // IsPathFullyQualified is false for both.
            if (!Path.IsPathFullyQualified(folderPath))
            {
                return new ValidationResult(false, "The path is not absolute.");
            }

            // A fully qualified path has a non-empty root here; for a drive that does not exist,
            // DriveType reads as NoRootDirectory, which none of the checks below reject.
            var drive = new System.IO.DriveInfo(Path.GetPathRoot(folderPath)!);
            if (drive.DriveType == DriveType.Network && !NetworkAllowed)
            {
                return new ValidationResult(false, "Network locations are not allowed.");
            }
            if (drive.DriveType == DriveType.Removable && !RemovableAllowed)
            {
                return new ValidationResult(false, "Removable drives are not allowed.");
            }
            // A CD-ROM drive counts as read-only whatever the folder's attribute says.
            if (!ReadonlyAllowed && (drive.DriveType == DriveType.CDRom || IsReadOnly(folderPath)))
            {
                return new ValidationResult(false, "The location is read-only.");
            }
            return new ValidationResult(true);
        }

        /// <summary>
        /// Reads the attribute of the nearest folder of the path that exists.
        /// </summary>
        private static bool IsReadOnly(string folderPath)
        {
            // The folder may not exist yet, so the walk climbs to the nearest existing ancestor;
            // for C:\New\Sub with only C:\ present, the root's attribute decides.
            var directory = new DirectoryInfo(folderPath);
            while (directory != null && !directory.Exists)
            {
                directory = directory.Parent;
            }
            // When no ancestor exists, the path is not treated as read-only.
            return directory != null && directory.Attributes.HasFlag(FileAttributes.ReadOnly);
        }
    }
}
