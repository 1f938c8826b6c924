using System;

namespace Galbenia.Web.Models
{
    /// <summary>
    /// One condition of a grid's multi-condition filter: the field, the operator, the value (or
    /// list of values) and how it joins the condition before it.
    /// </summary>
    [Serializable]
    public class DataMulFilterItem
    {
        public string DataField { get; set; }
        public int OperatorType { get; set; }
        public string Value { get; set; }
        public string ListValueItems { get; set; }
        /// <summary>
        /// "AND" or "OR"; empty for the first condition.
        /// </summary>
        public string AndOr { get; set; }
    }
}
