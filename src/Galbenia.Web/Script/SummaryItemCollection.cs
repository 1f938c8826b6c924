using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The fields a pager data source sums. Add(field) asks for the field to be summed over the
    /// data; Add(field, value) gives the total directly.
    /// </summary>
    [Serializable]
    public class SummaryItemCollection : List<SummaryItem>
    {
        public SummaryItem Add(string dataField)
        {
            return this.Add(dataField, null);
        }

        public SummaryItem Add(string dataField, object value)
        {
            var item = new SummaryItem(dataField, value);
            this.Add(item);
            return item;
        }
    }
}
