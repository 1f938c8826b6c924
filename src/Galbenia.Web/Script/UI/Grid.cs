using System.Threading.Tasks;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A grid over a pager data source (page renderer stand-in): it shows the data source's first
    /// page as a table.
    /// </summary>
    public class Grid : ScriptControl
    {
        public PagerPosition Pager { get; set; } = PagerPosition.Bottom;

        public object DataSource { get; set; }

        /// <summary>
        /// The grid's configuration id (column settings and limits are stored under it).
        /// </summary>
        public string ConfigID { get; set; }

        protected override void InitScript()
        {
            this.AddScriptProperty("pager", this.Pager);
        }

        protected override async Task RenderContents(HtmlTextWriter writer)
        {
            await base.RenderContents(writer);
            PageTag.WriteValue(writer, this.DataSource);
        }
    }
}
