/*
 * Read-only view of the install folder path, with no setter.
 */
namespace EmbeddedUI.Services
{
    public interface IReadOnlyInstallFolder
    {
        string Path { get; }
    }
}
