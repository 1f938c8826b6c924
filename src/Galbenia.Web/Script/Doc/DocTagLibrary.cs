namespace Galbenia.Web.Script.Doc
{
    /// <summary>
    /// The "Galbenia.Doc" tags (page renderer stand-in; it registers none).
    /// </summary>
    public class DocTagLibrary : TagLibrary
    {
    }
}
