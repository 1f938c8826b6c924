using System;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// One sort key of a grid: the field and its direction.
    /// </summary>
    [Serializable]
    public sealed class DataOrder
    {
        public DataOrder()
        {
            this.Ascending = true;
        }

        public DataOrder(string dataField, bool ascending)
        {
            this.DataField = dataField;
            this.Ascending = ascending;
        }

        public string DataField { get; set; }

        public bool Ascending { get; set; }
    }
}
