namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A list of check boxes (page renderer stand-in).
    /// </summary>
    public class CheckBoxList : ScriptControl
    {
    }
}
