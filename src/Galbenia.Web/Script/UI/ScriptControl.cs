using System.Collections.Generic;
using System.Threading.Tasks;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A control of a page with a client-side script object (page renderer stand-in): InitScript
    /// gathers the properties and events the client object gets; Render writes them out as plain
    /// HTML.
    /// </summary>
    public abstract class ScriptControl
    {
        private readonly HashObject scriptProperties = new HashObject();
        private readonly HashObject scriptEvents = new HashObject();

        public string ID { get; set; }

        public PageTag Page { get; set; }

        public IHashObject ScriptProperties
        {
            get { return this.scriptProperties; }
        }

        public IHashObject ScriptEvents
        {
            get { return this.scriptEvents; }
        }

        protected virtual string GetScriptNamespace()
        {
            return "Galbenia.Web.UI";
        }

        protected virtual string GetScriptTypeName()
        {
            return this.GetType().Name;
        }

        /// <summary>
        /// The client type, e.g. "Galbenia.Dress.DressGrid".
        /// </summary>
        public string ScriptTypeFullName
        {
            get { return this.GetScriptNamespace() + "." + this.GetScriptTypeName(); }
        }

        protected virtual void InitScript()
        {
        }

        protected void AddScriptProperty(string name, object value)
        {
            this.scriptProperties[name] = value;
        }

        /// <summary>
        /// A value equal to the default is not sent.
        /// </summary>
        protected void AddScriptProperty(string name, object value, object defaultValue)
        {
            if (Equals(value, defaultValue))
                return;
            this.scriptProperties[name] = value;
        }

        /// <summary>
        /// An event without a handler is not sent.
        /// </summary>
        protected void AddScriptEvent(string name, string handler)
        {
            if (string.IsNullOrEmpty(handler))
                return;
            this.scriptEvents[name] = handler;
        }

        public virtual async Task Render(HtmlTextWriter writer)
        {
            this.InitScript();
            writer.Write("<div");
            writer.WriteAttribute("id", this.ID);
            writer.WriteAttribute("data-type", this.ScriptTypeFullName);
            writer.Write(">");
            await this.RenderContents(writer);
            writer.WriteLine("</div>");
        }

        protected virtual Task RenderContents(HtmlTextWriter writer)
        {
            PageTag.WriteValue(writer, this.scriptProperties);
            return Task.CompletedTask;
        }
    }
}
