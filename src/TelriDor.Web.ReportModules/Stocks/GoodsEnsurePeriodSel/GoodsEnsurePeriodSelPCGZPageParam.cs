using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.GoodsEnsurePeriodSel
{
    /// <summary>
    ///     商品批次跟踪
    /// </summary>
    [Serializable]
    public class GoodsEnsurePeriodSelPCGZPageParam : PageBaseParams
    {
        public GoodsEnsurePeriodSelPCGZPageParam()
        {
            // Filled from the session at construction; the data provider reads SessionManager.EID
            // directly when it queries.
            OperatorId = SessionManager.EID;
        }


        /// <summary>
        ///     SessionId
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        ///     操作员Id(表示登陆账号)
        /// </summary>
        public int OperatorId { get; set; }


        /// <summary>
        ///     单据开始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        ///     单据结束日期
        /// </summary>
        public string EndDate { get; set; }



        /// <summary>
        ///     往来单位ID
        /// </summary>
        public string Sid { get; set; }

        /// <summary>
        ///     商品ID
        /// </summary>
        public string Pid { get; set; }

        /// <summary>
        ///     批次号
        /// </summary>
        public string BatchNumber { get; set; }

        /// <summary>
        ///     商品编号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        ///     仓库ID
        /// </summary>
        public string Kid { get; set; }

        /// <summary>
        ///     临保天数
        /// </summary>
        public string Days { get; set; }

        /// <summary>
        ///     生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        ///     有效日期
        /// </summary>
        public string ValidDate { get; set; }

        public int nType { get; set; }
        
        
    }
}
