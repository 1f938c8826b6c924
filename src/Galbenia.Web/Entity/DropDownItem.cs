using System;

namespace Galbenia.Web.Entity
{
    /// <summary>
    /// One choice of a drop-down column: the stored value and the text shown for it.
    /// </summary>
    [Serializable]
    public class DropDownItem
    {
        public string Value { get; set; }
        public string Text { get; set; }
    }
}
