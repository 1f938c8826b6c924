/*
 * Pairs an array of column captions and data field names with a DataTable holding the report rows.
 */
using System;
using System.Data;

namespace Ac.Model.Report
{
    public class MonthlyComparativeNnalysisDto
    {
        public Column[] Columns { get; set; }
        public DataTable ReportData { get; set; }

        [Serializable]
        public class Column
        {
            public string Caption { get; set; }
            public string DataField { get; set; }
        }

    }
}
