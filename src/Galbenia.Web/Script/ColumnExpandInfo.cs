using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The columns that expand the grid column named Name: one caption, data field, property and
    /// report field for each.
    /// </summary>
    [Serializable]
    public class ColumnExpandInfo
    {
        public string Name { get; set; }
        public List<string> Captions { get; set; } = new List<string>();
        public List<string> DataFields { get; set; } = new List<string>();
        public List<string> ColumnProps { get; set; } = new List<string>();
        public List<string> ReportFields { get; set; } = new List<string>();
    }
}
