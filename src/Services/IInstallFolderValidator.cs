/*
 * Validates install folder paths and reports whether network, read-only and removable locations
 * are allowed.
 */
using EmbeddedUI.Models;

namespace EmbeddedUI.Services
{
    public interface IInstallFolderValidator
    {
        bool NetworkAllowed { get;}
        bool ReadonlyAllowed {get;}
        bool RemovableAllowed { get;}

        ValidationResult ValidatePath(string folderPath);
    }
}
