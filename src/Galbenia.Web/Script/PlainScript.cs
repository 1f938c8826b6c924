using System.Threading.Tasks;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// STAND-IN for a compiled gspx page: it renders the page as plain HTML, the controller's
    /// context values one after the other (PageTag), under the template's title.
    /// </summary>
    internal sealed class PlainScript : IScript
    {
        private readonly string title;

        public PlainScript(string title)
        {
            this.title = title;
        }

        public IScript Compile()
        {
            return this;
        }

        public async Task Run(ScriptContext context, HtmlTextWriter writer)
        {
            var page = new PageTag
            {
                Title = context["Title"] as string ?? this.title ?? context.PageInfo.PageName,
                Context = context
            };
            await page.DoRenderPage(writer);
        }

        public void Dispose()
        {
        }
    }
}
