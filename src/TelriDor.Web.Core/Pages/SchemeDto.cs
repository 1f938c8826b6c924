/*
 * Serializable transfer object describing a query plan: its id, name, report name, default flag
 * and data source, plus an EID, data field, value and base-info type.
 */
using System;
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.Pages
{
    [Serializable]
    public class SchemeDto : IDto
    {
        public int QueryPlanID { get; set; }
        public string ReportName { get; set; }
        public IHashObject DataSource { get; set; }
        public string QueryPlanName { get; set; }
        public bool IsDefault { get; set; }
        public int EID { get; set; }
        public string DataField { get; set; }
        public string Value { get; set; }
        public string BaseInfoType { get; set; }
    }
}
