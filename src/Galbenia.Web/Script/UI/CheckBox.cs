namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A check box (page renderer stand-in).
    /// </summary>
    public class CheckBox : Input
    {
        protected override string GetInputTypeName()
        {
            return "checkbox";
        }
    }
}
