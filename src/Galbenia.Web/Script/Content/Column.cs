namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// A column of content: the field it shows and its caption (page renderer stand-in).
    /// </summary>
    public class Column
    {
        public string DataField { get; set; }
        public string Caption { get; set; }
    }
}
