/*
 * Returns a stream for a resource identified by a relative path.
 */
using System.IO;

namespace EmbeddedUI.Services
{
    public interface IResourceReader
    {
        Stream GetResourceStream(string relativePath);
    }
}
