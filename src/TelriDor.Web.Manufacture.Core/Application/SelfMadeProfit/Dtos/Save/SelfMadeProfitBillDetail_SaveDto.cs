/*
 * Carries one material row of a self-made cost bill, as held in the index save DTO's Details list.
 * The validator rejects a row whose PID is not a valid, undeleted material, whose Qty is not
 * positive, or whose Remarks exceed 600 characters.
 */
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.Save
{
    public class SelfMadeProfitBillDetail_SaveDto : BillBase_DetailsModel, IPtypeEntityAgreeOn_Int
    {
        public int BillType { get; set; }

        public int SID { get; set; }
        public int PID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int UID { get; set; }
        /// <summary>
        /// Must be greater than zero, or the second material pass in the validator rejects the row
        /// on the "qty" column.
        /// </summary>
        public decimal Qty { get; set; }
        public decimal LossRate { get; set; }
        public decimal UseQty { get; set; }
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

        public int BomID { get; set; }
        public int BomType { get; set; }
        public DateTime? LastEstimateTime { get; set; }

        public int RelativeProductRowID { get; set; }
        public string PriceSource { get; set; }
        public string MaterialSource { get; set; }
        /// <summary>
        /// Kept as sent; nothing shown reads it.
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 行附件: the grids' text the row's files describe (DetailGrid) and the uploaded files' id
        /// </summary>
        public string DetailGrid { get; set; }

        /// <summary>
        /// Paired with DetailGrid to tie uploaded files to this row.
        /// </summary>
        public string FileIDList { get; set; }
    }
}
