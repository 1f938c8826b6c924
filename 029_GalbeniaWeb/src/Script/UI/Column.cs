namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A grid column: the field it shows and its caption (page renderer stand-in).
    /// </summary>
    public class Column
    {
        public string DataField { get; set; }
        public string Caption { get; set; }
    }
}
