namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// The "Galbenia.Content" tags (page renderer stand-in).
    /// </summary>
    public class ContentTagLibrary : TagLibrary
    {
        public ContentTagLibrary()
        {
            RegisterTag(typeof(Column));
        }
    }
}
