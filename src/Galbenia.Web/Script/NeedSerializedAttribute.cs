using System;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Marks a field of a data source that must be kept with it between requests (the output
    /// values a query writes for the page to read later).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class NeedSerializedAttribute : Attribute
    {
    }
}
