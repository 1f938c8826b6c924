namespace Galbenia.Web.Script
{
    /// <summary>
    /// A tag of a page used wrongly (a data source of the wrong type, a missing attribute...).
    /// </summary>
    public class ScriptTagException : ScriptException
    {
        public ScriptTagException(string message)
            : base(message)
        {
        }
    }
}
