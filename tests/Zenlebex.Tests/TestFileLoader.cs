using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Tests
{
    /// <summary>
    /// Opens Resources/&lt;path&gt;.xml from the test output folder, as the client reads its
    /// Resources. Files given with Add are served from memory instead.
    /// </summary>
    public class TestFileLoader : IFileLoader
    {
        private readonly Dictionary<string, string> _files = new Dictionary<string, string>();

        public TestFileLoader Add(string path, string xml)
        {
            _files[path] = xml;
            return this;
        }

        public Stream GetStream(string filePath)
        {
            string xml;
            if (_files.TryGetValue(filePath, out xml))
            {
                return new MemoryStream(Encoding.UTF8.GetBytes(xml));
            }
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Resources", filePath + ".xml"));
        }
    }

    /// <summary>
    /// Keeps the errors CommonLogger reports while it is set.
    /// </summary>
    public class ErrorLog : ICommonLogger
    {
        public readonly List<string> Errors = new List<string>();

        public void Debug(object message) { }
        public void Log(object message) { }
        public void Warn(object message) { }
        public void Error(object message) { Errors.Add(message.ToString()); }
    }
}
