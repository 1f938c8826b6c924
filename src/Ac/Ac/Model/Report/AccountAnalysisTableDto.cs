/*
 * Holds a report as column descriptors plus a DataTable of rows; each descriptor gives a caption,
 * a data field name and an account id.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Ac.Model.Report
{
    [Serializable]
    public class AccountAnalysisTableDto
    {
        public List<Columns> ColumnInfo { get; set; }
        public DataTable ReportData { get; set; }

        [Serializable]
        public class Columns
        {
            public string Caption { get; set; }
            public string DataField { get; set; }
            public int Aid { get; set; }

        }
    }
}
