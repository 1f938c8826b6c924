using Galbenia.Web;
using TelriDor.Web.Core.Pages;
using System;
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.WorkShopMaterial.StockBatch
{
    [Serializable]
    public class WorkShopStockBatchPageParams : PageBaseParams
    {
        public int IsShowQtyZero { get; set; } = 1;


        /// <summary>
        /// Binds the operator to the session user, so the procedure filters by who is signed in.
        /// </summary>
        public WorkShopStockBatchPageParams()
        {
            OperatorId = SessionManager.EID;
        }

        /// <summary>
        /// 操作人ID
        /// </summary>
        public int OperatorId { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public string WID { get; set; }
        /// <summary>
        /// 仓库名
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 跟踪件编号
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 跟踪件名称
        /// </summary>
        public string PFullName { get; set; }
        /// <summary>
        /// 自由项
        /// </summary>
        public string ItemID { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }


        /// <summary>
        /// 批号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string GoodsOrder { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public string SearchDate { get; set; }
    }
}
