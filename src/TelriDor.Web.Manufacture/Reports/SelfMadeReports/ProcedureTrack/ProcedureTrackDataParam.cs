using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.ProcedureTrack
{
    /// <summary>
    /// Filters for the production-process tracking report; product, category and brand are strings,
    /// so they may carry several values.
    /// </summary>
    [Serializable]
    public class ProcedureTrackDataParam : PageBaseParams
    {
        /// <summary>
        /// 生产日期从起
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 生产日期到止
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 生产订单
        /// </summary>
        public string OrderBillcode { get; set; }
        /// <summary>
        /// 生产派工
        /// </summary>
        public string TaskBillcode { get; set; }
        /// <summary>
        /// 产品派工
        /// </summary>
        public string DispatchBillcode { get; set; }
        /// <summary>
        /// 产品
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 产品分类
        /// </summary>
        public string PCID { get; set; }
        /// <summary>
        /// 产品品牌
        /// </summary>
        public string BrandID { get; set; }
        /// <summary>
        /// 产品进度
        /// </summary>
        public string PDoneState { get; set; }
        /// <summary>
        /// 生产进度
        /// </summary>
        public string DoneState { get; set; }
        /// <summary>
        /// 逾期状态
        /// </summary>
        public int Overdue { get; set; }
        /// <summary>
        /// 列页码
        /// </summary>
        public int ColumnPageIndex { get; set; }
        /// <summary>
        /// 列页显示数量
        /// </summary>
        public int ColumnPageSize { get; set; } = 2;
        /// <summary>
        /// 页码
        /// </summary>
        public int pageNo { get; set; }
        /// <summary>
        /// 是否包含草稿
        /// </summary>
        public bool HasNoAudit { get; set; }
    }
}
