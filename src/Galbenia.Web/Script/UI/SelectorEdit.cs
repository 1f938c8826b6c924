namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// An edit box with a selector button (page renderer stand-in).
    /// </summary>
    public class SelectorEdit : Input
    {
        protected override string GetInputTypeName()
        {
            return "text";
        }
    }
}
