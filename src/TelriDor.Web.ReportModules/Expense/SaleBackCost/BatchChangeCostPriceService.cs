/*
 * Request shapes for a batch cost-price change. One request carries a flag for writing cost prices
 * or only computing them, a source code, a mode string and a list of bill entries. Each entry
 * names a bill by code, number ID, type and ID, and may carry a cost price and a total.
 */
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules;
using Galbenia.Web.Script;
using Newtonsoft.Json;
using JalviTec.ORM;
using TelriDor.Web.Logger;
using TelriDor.Web;
using TelriDor.Web.Config;
using Galbenia.Web;


namespace TelriDor.Web.ReportModules.Expense.SaleBackCost
{
    #region dto - 批量修改成本价
    public class BatchChangeCostPriceDto : IDto
    {
        /// <summary>
        /// 是否修改成本价
        /// </summary>
        public int IsCostSet { get; set; } = 1; // 0是只计算
        public int SID { get; set; } = 2; // 2-采购退货 10-销售退货
        public BatchChangeCostPriceType CostSetSource { get; set; }
        public IList<BatchChangeCostPriceBill> Details { get; set; }
        public string CostSetType { get; set; } // costset:更新成本价, recalc:重新计算成本价
    }

    public class BatchChangeCostPriceBill : IDto
    {
        public string BillCode { get; set; }
        public long BillNumberID { get; set; }
        public int BillType { get; set; } // 2:采购退货记录制单 10-销售退货记录制单
        public int BillID { get; set; }   
        /// <summary>
        /// CostPrice and CostTotal are nullable, so an entry can leave either value unset instead
        /// of sending zero.
        /// </summary>
        public decimal? CostPrice { get; set; }
        public decimal? CostTotal { get; set; }
    }
    #endregion
}
