using System.IO;
using System.Xml;
using Microsoft.AspNetCore.Hosting;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// STAND-IN for the gspx page renderer's parser. The real one compiles a page template
    /// (tags, controls, tag libraries, client scripts); this one keeps only the template's title
    /// and returns a script that writes the controller's data as plain HTML (PageTag).
    /// </summary>
    public class Parser
    {
        public Parser(IWebHostEnvironment env)
        {
            this.Environment = env;
        }

        public IWebHostEnvironment Environment { get; private set; }

        public ScriptContext Context { get; set; }

        public string Filename { get; set; }

        public IScript Parse(string path)
        {
            this.Filename = path;
            using (var stream = File.OpenRead(path))
                return this.Parse(stream);
        }

        public IScript Parse(Stream content)
        {
            return new PlainScript(ReadTitle(content));
        }

        /// <summary>
        /// The text of the template's first "title" element (or its "Title" attribute), or null.
        /// </summary>
        private static string ReadTitle(Stream content)
        {
            try
            {
                using (var reader = XmlReader.Create(content, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType != XmlNodeType.Element)
                            continue;
                        string attribute = reader.GetAttribute("Title");
                        if (!string.IsNullOrEmpty(attribute))
                            return attribute;
                        if (reader.LocalName.ToLower() == "title")
                            return reader.ReadElementContentAsString();
                    }
                }
            }
            catch (XmlException)
            {
            }
            return null;
        }
    }
}
