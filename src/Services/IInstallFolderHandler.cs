/*
 * Holds an install folder path and validates candidate paths into a ValidationResult.
 */
using EmbeddedUI.Models;

namespace EmbeddedUI.Services
{
    public interface IInstallFolderHandler
    {
        string Path { get; set; }

        ValidationResult Validate(string path);
    }
}
