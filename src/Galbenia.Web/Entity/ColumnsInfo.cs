using System;
using System.Collections.Generic;

namespace Galbenia.Web.Entity
{
    /// <summary>
    /// A grid column as the export takes it: the field (Id), its caption (Name), its type and
    /// format, and its summary.
    /// </summary>
    [Serializable]
    public class ColumnsInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string TypeName { get; set; }
        public string Format { get; set; }
        public string Summary { get; set; }
        public string ReplaceText { get; set; }
        public string SwitchText { get; set; }
        public bool DisplayEmptyForZero { get; set; }
        public List<DropDownItem> DropDownItems { get; set; }
    }
}
