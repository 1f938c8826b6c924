using TelriDor.Web.Core.Operator.Common;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.DataValidate.SysManage.ReportConfigurations
{
    /// <summary>
    /// Column setup for one report type. Each list holds the columns of one grid region; DetailPart
    /// on each entry tells selected columns from candidate columns.
    /// </summary>
    public class DiyReportColumnConfigEntity
    {
        /// <summary>
        /// 对应报表类型枚举 66c0b792-6fe8-4a6b-a0d0-b1260dd97db8
        /// </summary>
        public int ReportType { get; set; }

        /// <summary>
        /// 表头
        /// </summary>
        public List<DiyReportColumnDetail> GridIndex { get; set; }

        /// <summary>
        /// 表体
        /// </summary>
        public List<DiyReportColumnDetail> GridDetail { get; set; }

        /// <summary>
        /// 表体（外币）
        /// </summary>
        public List<DiyReportColumnDetail> GridDetailOut { get; set; }

    }

    /// <summary>
    /// Selected and candidate columns share this shape. System columns carry -1 in CustomColumnId
    /// and CustomDisColumnId, so -1 is not a valid id for a custom column.
    /// </summary>
    public class DiyReportColumnDetail
    {
        /// <summary>
        /// 模块ID d8f1c9c8-fbae-44f7-be31-fe35b583dba7
        /// </summary>
        public string ConfigModuleId { get; set; }

        /// <summary>
        /// 自定义列Id system 为-1
        /// </summary>
        public int CustomColumnId { get; set; }

        /// <summary>
        /// 原字段显示名
        /// system字段为-1；diy字段为-2
        /// </summary>
        public string SysDiyname { get; set; }


        /// <summary>
        /// 字段显示名
        /// 
        /// system
        /// 1.UnionAlias != "" ： reader[Label.SplitExt("_", 1)]
        /// 2.else: reader["Label"] ?? ConfigModuleResManage.GetFieldValueEx("MylibConfiguration", Label,"Jus")
        /// diy
        /// reader["Label"] as string;
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// 显示列Id
        /// system为-1；diy为CustomColumnId 的值
        /// </summary>
        public int CustomDisColumnId { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        ///  2 列表已选 3 列表统计已选 4 列表候选 5 列表统计候选
        /// </summary>
        public int DetailPart { get; set; }
    }
}
