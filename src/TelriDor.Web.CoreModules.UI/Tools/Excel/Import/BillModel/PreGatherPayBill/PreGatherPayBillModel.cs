using System.Collections.Generic;
using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill.Dtos;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.PreGatherPayBill
{
    /// <summary>
    /// 预外购应付模型
    /// </summary>
    public class PreGatherPayBillModel : PreSettleBillInput
    {

        /// <summary>
        /// 行号
        /// </summary>
        public int RowId { get; set; }
        /// <summary>
        /// 用于进行数据层导入的实体
        /// </summary>
        public List<PreGatherPayBillDetailModel> NewDetails { get; set; }
        /// <summary>
        /// 分支机构编码
        /// </summary>
        public string StypeCode { get; set; } = string.Empty;
        /// <summary>
        /// 往来单位编码
        /// </summary>
        public string DealBCode { get; set; } = string.Empty;
        /// <summary>
        /// 供应商编码
        /// </summary>
        public string BtypeCode { get; set; } = string.Empty;
        /// <summary>
        /// PreGatherPayBill币种编码
        /// </summary>
        public string CurrencyCode { get; set; } = string.Empty;

    }

    /// <summary>
    /// 预外购应付明细模型
    /// </summary>
    public class PreGatherPayBillDetailModel : PreSettleBillInputDetail
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int RowId { get; set; }
        /// <summary>
        /// 审批状态编码
        /// </summary>
        public string AUserCode { get; set; }

        /// <summary>
        /// Kept as text, under the name as spelled.
        /// </summary>
        public string NTatol { get; set; }

        /// <summary>
        /// Holds the error text reported back for this detail row.
        /// </summary>
        public string ErrorMsg { get; set; }



    }
}
