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

        /// <summary>
        /// The column is one added by base-info expansion, which the query's SQL does not hold.
        /// </summary>
        public bool BaseInfoExpand { get; set; }

        /// <summary>
        /// The column is a report formula column, worked out after the query.
        /// </summary>
        public bool ReportFormlula { get; set; }
    }
}
