#region

using TelriDor.Web.Core.Pages;

#endregion

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotDistQueryList
{

    /// <summary>
    /// 页面传入参数
    /// </summary>
    [System.Serializable]
    public class AllotDistQueryListPageParam : PageBaseParams
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public int operatorid { get; set; }
        /// <summary>
        /// 当前显示数据列的页码
        /// </summary>
        public int ColumnPageIndex { get; set; }
        /// <summary>
        /// 当前显示数据列的数量
        /// </summary>
        public int ColumnPageSize { get; set; } = 5;
        /// <summary>
        /// 整体类型（大类：产品(1)、类别(4)、品牌(2)）
        /// </summary>
        public string PID { get; set; } = "1";

        /// <summary>
        /// 查询条件员工ID
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 开始日期 2008-04-15
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 结束日期 2008-04-15
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 入库方仓库ID
        /// </summary>
        public int KINID { get; set; }

        /// <summary>
        /// 出库方仓库ID
        /// </summary>
        public string KOUTID { get; set; }

        /// <summary>
        /// 是否显示合计（0=不显示，1=显示,默认显示）,传0只对第一个sp生效
        /// </summary>
        public int ShowTotal { get; set; } = 1;

        /// <summary>
        /// 是否显示成本价（0=不显示，1=显示,默认显示）
        /// </summary>
        public int ShowQtyCj { get; set; } = 1;
        /// <summary>
        /// 业务类型
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 配色码
        /// </summary>
        public string PCID { get; set; }

        /// <summary>
        /// Parent id, sent to the procedure as "00000" when it is null.
        /// </summary>
        public string ParID { get; set; }


        public string FULLNAME { get; set; }
        public string PTypeId { get; set; }
        public string Pids { get; set; }
        public string BrandIDs { get; set; }
    }
}
