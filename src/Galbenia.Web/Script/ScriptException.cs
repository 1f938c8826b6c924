using Galbenia.Exceptions;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// An error of a page's script or controller.
    /// </summary>
    public class ScriptException : GalbeniaException
    {
        public ScriptException(string message)
            : base(message)
        {
        }

        public ScriptException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
