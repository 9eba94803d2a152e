using System.IO;
using System.Text;

namespace Sumo.Support.DataManipulation
{
    /// <summary>
    /// IStringBuilder that writes straight into a file (UTF-8); Close must be called to finish it.
    /// </summary>
    class FileBuilder : IStringBuilder
    {
        private readonly StreamWriter _writer;

        public FileBuilder(StreamWriter writer)
        {
            _writer = writer;
        }

        /// <summary>
        /// Creates or overwrites the file at path.
        /// </summary>
        public FileBuilder(string path)
            : this(new StreamWriter(path, false, new UTF8Encoding(false)))
        {
        }

        public void Append(string str)
        {
            _writer.Write(str);
        }

        public void Close()
        {
            _writer.Close();
        }
    }
}
