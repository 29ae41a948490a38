using System.IO;

namespace Zenlebex.Framework
{
    /// <summary>
    /// Opens a data file by its path, so shared code can read tables and scripts without knowing
    /// where the client or the server keeps them.
    /// </summary>
    public interface IFileLoader
    {
        Stream GetStream(string filePath);
    }
}
