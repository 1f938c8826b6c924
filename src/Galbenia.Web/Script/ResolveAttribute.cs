using System;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The page is resolved on the server and replayed by a loader page.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ResolveAttribute : Attribute
    {
    }
}
