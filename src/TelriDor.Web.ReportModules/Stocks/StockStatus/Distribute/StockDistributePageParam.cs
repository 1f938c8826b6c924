using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus.Distribute
{
    [Serializable]
    public class StockDistributePageParam : PageBaseParams
    {
        public StockDistributePageParam()
        {
            this.OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }

        public int nFlag { get; set; }

        /// <summary>
        /// 子级商品ID
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public string KID { get; set; }

        /// <summary>
        /// 查询日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 显示停用仓库存储
        /// </summary>
        public bool DisplayStop { get; set; }

        /// <summary>
        /// 显示在途
        /// </summary>
        public bool DisplayAllot { get; set; }

        /// <summary>
        /// 选中节点描述Id
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 父级Id
        /// </summary>
        public string ParId { get; set; }

        /// <summary>
        /// 物料ID
        /// </summary>
        public string ItemID { get; set; }

        /// <summary>
        /// 物料编号
        /// </summary>
        public string GoodsNumber { get; set; }
    }
}
