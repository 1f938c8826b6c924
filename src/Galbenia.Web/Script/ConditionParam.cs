using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The conditions of a collection (cross-tab) report: the grouping columns, the summed
    /// columns, and the field summed across when it is shown two-dimensionally.
    /// </summary>
    [Serializable]
    public class ConditionParam
    {
        public List<IHashObject> BaseConditions { get; set; } = new List<IHashObject>();
        public List<IHashObject> CollectionColumns { get; set; } = new List<IHashObject>();
        public string TransverseSummaryField { get; set; }
        public bool TwoDShow { get; set; }
    }
}
