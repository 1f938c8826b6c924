namespace Galbenia.Web.Script
{
    /// <summary>
    /// A required attribute or setting (named by the message) was not given.
    /// </summary>
    public class MissingAttributeException : ScriptTagException
    {
        public MissingAttributeException(string attributeName)
            : base("缺少属性 " + attributeName)
        {
        }
    }
}
