using System.Text;

namespace Sumo.Support.DataManipulation
{
    /// <summary>
    /// IStringBuilder over an in-memory StringBuilder; ToString gives what was appended.
    /// </summary>
    class StringBuilderWrap : IStringBuilder
    {
        private readonly StringBuilder _sb = new StringBuilder();

        public void Append(string str)
        {
            _sb.Append(str);
        }

        public override string ToString()
        {
            return _sb.ToString();
        }
    }
}
