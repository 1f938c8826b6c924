/*
 * Renders an input element: InitScript runs first, then the opening tag gets the subclass's type,
 * a class name and the ID, and EndRender closes it.
 */
using System.Threading.Tasks;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// An input box (page renderer stand-in): "&lt;input type=... class=...", what EndRender
    /// adds, then "/&gt;".
    /// </summary>
    public abstract class Input : ScriptControl
    {
        protected abstract string GetInputTypeName();

        protected virtual string GetCssClass()
        {
            // The default class is the runtime type's name, so each subclass gets its own class
            // without overriding this.
            return this.GetType().Name;
        }

        public override async Task Render(HtmlTextWriter writer)
        {
            this.InitScript();
            writer.Write("<input");
            writer.WriteAttribute("type", this.GetInputTypeName());
            writer.WriteAttribute("class", this.GetCssClass());
            writer.WriteAttribute("id", this.ID);
            await this.EndRender(writer);
        }

        /// <summary>
        /// An override that does not call this must write the tag's end itself, or the element
        /// stays open.
        /// </summary>
        protected virtual Task EndRender(HtmlTextWriter writer)
        {
            writer.WriteLine(" />");
            return Task.CompletedTask;
        }
    }
}
