using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Writes a page's HTML into a buffer (page renderer stand-in). With indent, each
    /// WriteLine starts a new line.
    /// </summary>
    public class HtmlTextWriter
    {
        private readonly StringBuilder buffer;

        public HtmlTextWriter(StringBuilder buffer, bool indent)
        {
            this.buffer = buffer;
            this.Indent = indent;
        }

        public bool Indent { get; private set; }

        public void Write(string text)
        {
            this.buffer.Append(text);
        }

        public void WriteLine(string text)
        {
            this.buffer.Append(text);
            if (this.Indent)
                this.buffer.Append("\r\n");
        }

        /// <summary>
        /// Writes text with its HTML characters encoded.
        /// </summary>
        public void WriteEncodedText(string text)
        {
            this.buffer.Append(WebUtility.HtmlEncode(text));
        }

        /// <summary>
        /// Writes ' name="value"'; nothing for a null value.
        /// </summary>
        public void WriteAttribute(string name, string value)
        {
            if (value == null)
                return;
            this.buffer.Append(' ').Append(name).Append("=\"").Append(WebUtility.HtmlEncode(value)).Append('"');
        }

        public void WriteNameAttribute(string name)
        {
            this.WriteAttribute("name", name);
        }

        public Task FlushAsync()
        {
            return Task.CompletedTask;
        }
    }
}
