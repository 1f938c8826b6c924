namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// The "Galbenia.UI" tags (page renderer stand-in).
    /// </summary>
    public class UITagLibrary : TagLibrary
    {
        public UITagLibrary()
        {
            RegisterTag(typeof(Grid));
            RegisterTag(typeof(Column));
            RegisterTag(typeof(MultiFileEdit));
        }
    }
}
