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

        /// <summary>
        /// The item for a field; without a value the field is summed over the data.
        /// </summary>
        public static SummaryItem Create(string dataField, object value = null)
        {
            return new SummaryItem(dataField, value);
        }
    }
}
