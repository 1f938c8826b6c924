/*
 * One search-condition row posted by the client; SaveDIYConfig groups these on DataField,
 * ReportType and ConditionPart and stores only the first row of each group.
 */
using System;

namespace TelriDor.Web.CommonModules.ReportSearchConditonConfig.Dto
{
    [Serializable]
    public class ReportSearchConditionConfigRequest
    {
        public long Id { get; set; }

        //字段名
        public string DataField { get; set; }

        //字段类型
        public int ReportType { get; set; }
        public string ConditionPartName { get; set; }

        //是否表头
        public int ConditionPart { get; set; }

        //字段名
        public string DefaultName { get; set; }

        //显示名
        public string DisplayName { get; set; }

        //是否启用
        public bool IsSelected { get; set; }
    }
}
