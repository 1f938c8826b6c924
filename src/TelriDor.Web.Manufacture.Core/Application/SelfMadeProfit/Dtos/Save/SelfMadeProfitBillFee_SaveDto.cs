using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.Save
{
    public class SelfMadeProfitBillFee_SaveDto : BillBase_DetailsModel
    {
        public int BillType { get; set; }

        public int SID { get; set; }
        /// <summary>
        /// 对应自制件成本核算单的PID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// Expense item id. Checked by the fee routine, which is not called.
        /// </summary>
        public int AID { get; set; }

        public string FullName { get; set; }

        public decimal Qty { get; set; }
        /// <summary>
        /// 由服务端处理计算
        /// </summary>
        [SkipHandler]
        public decimal? CostPrice { get; set; }
        /// <summary>
        /// 由服务端处理计算
        /// </summary>
        [SkipHandler]
        public decimal? CostTotal { get; set; }
        /// <summary>
        /// Links the fee to a product row in the Products grid by that row's id.
        /// </summary>
        public int RelativeProductRowID { get; set; }
        public DateTime? LastEstimateTime { get; set; }

        /// <summary>
        /// 行附件: the grids' text the row's files describe (DetailGrid) and the uploaded files' id
        /// </summary>
        public string DetailGrid { get; set; }

        public string FileIDList { get; set; }
    }
}
