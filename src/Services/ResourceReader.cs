using System.IO;

namespace EmbeddedUI.Services
{
    /// <summary>
    /// Opens the files of the Resources folder beside the wizard's assembly.
    /// </summary>
    public class ResourceReader : IResourceReader
    {
        public Stream GetResourceStream(string relativePath)
        {
            var folder = Path.GetDirectoryName(typeof(ResourceReader).Assembly.Location)!;
            return File.OpenRead(Path.Combine(folder, "Resources", relativePath));
        }
    }
}
