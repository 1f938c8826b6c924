#region

using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.ReportModules.Common.ExpandColumn;

using TelriDor;
using TelriDor.Web.Core.Pages;

#endregion

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotDistQueryDetail
{

    /*
     *   调拨分布表 明细表 查询参数  类
     * */

    [System.Serializable]
    public class AllotDistQueryDetailPageParam : PageBaseParams
    {
        /// <summary>
        /// 整体类型（大类：产品(1)、类别(4)、品牌(2)）
        /// </summary>
        public int PID { get; set; }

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
        /// ，分割
        /// </summary>
        public string KINID { get; set; }

        /// <summary>
        /// 出库方仓库ID
        /// ，分割
        /// </summary>
        public string KOUTID { get; set; }

        /// <summary>
        /// 当前页码
        /// </summary>
        public int aPageNo { get; set; }

        /// <summary>
        /// 每页显示数量
        /// </summary>
        public int bCount { get; set; }

        /// <summary>
        /// 排序字段
        /// </summary>
        public string OrderField { get; set; }

        /// <summary>
        /// 排序方式，asc,desc
        /// </summary>
        public string OrderType { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public int SID { get; set; }
    }
}
