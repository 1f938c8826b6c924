using System;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The total of one field; Value null means it is still to be summed.
    /// </summary>
    [Serializable]
    public class SummaryItem
    {
        public SummaryItem(string dataField, object value)
        {
            this.DataField = dataField;
            this.Value = value;
        }

        public string DataField { get; set; }

        public object Value { get; set; }
    }
}
