namespace Galbenia.Web.Script
{
    /// <summary>
    /// The HTML shown when a page fails, in place of the framework's error block.
    /// </summary>
    public interface IExceptionFriendly
    {
        string GetHtml(ScriptContext context, string message);
    }
}
