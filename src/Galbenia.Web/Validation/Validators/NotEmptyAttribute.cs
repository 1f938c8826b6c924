using System;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// Marks an input member (a posted value or an uploaded file) that the page expects to be
    /// filled; the page checks it where it needs it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class NotEmptyAttribute : Attribute
    {
    }
}
