namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A grid column: the field it shows and its caption (page renderer stand-in).
    /// </summary>
    public class Column : ScriptControl
    {
        public string DataField { get; set; }
        public string Caption { get; set; }

        /// <summary>
        /// The grid that holds the column.
        /// </summary>
        public Grid Grid { get; set; }

        public Grid GetGrid()
        {
            return this.Grid;
        }
    }
}
