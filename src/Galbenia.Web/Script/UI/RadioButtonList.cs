namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A list of radio buttons (page renderer stand-in).
    /// </summary>
    public class RadioButtonList : ScriptControl
    {
    }
}
