using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotQueryDetail
{
    [Serializable]
    public class AllotQueryDetailPageParam : PageBaseParams
    {
        /// <summary>
        /// Defaults: UnitConvert "3" and BillType "-1"; UnitConvert is not sent by the detail
        /// provider.
        /// </summary>
        public string UnitConvert { get; set; } = "3";

        public string BillType { get; set; } = "-1";

        public AllotQueryDetailPageParam()
            : base()
        {
            // Operator is taken from the session when the object is created.
            this.OperatorID = SessionManager.EID;
        }
        /// <summary>
        /// 起始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 编码类别
        /// </summary>
        public string PCID { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public string ETypeID { get; set; }
        /// <summary>
        /// 调入仓库
        /// </summary>
        public string KInID { get; set; }
        /// <summary>
        /// 调出仓库
        /// </summary>
        public string KOutID { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperatorID { get; set; }
        /// <summary>
        /// 全部库区，1全部库区
        /// </summary>
        public int KtypeIDAll { get; set; }
        /// <summary>
        /// 综合查询队列，为-1
        /// </summary>
        public int QueryType { get; set; }
        public int SID { get; set; }
    }
}
