using System.Collections.Generic;
using TelriDor.Web.CoreModules.Application.Arap.GatherAddBill.Dtos;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.GatherBill
{
    /// <summary>
    /// 开账收付汇模型
    /// </summary>
    public class InitGatherPayBillDetailModel : GatherAddBillInputDetail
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
        /// Kept as text, under the name as spelled. It is a per-row value alongside RowId and
        /// AUserCode.
        /// </summary>
        public string NTatol { get; set; }

    }

    /// <summary>
    /// 开账收付汇
    /// </summary>
    public class InitGatherPayBillModel : GatherAddBillInput
    {
       
        /// <summary>
        /// 用于进行数据层导入的实体
        /// </summary>
        public List<InitGatherPayBillDetailModel> NewDetails { get; set; }

        /// <summary>
        /// 分支机构编码（编辑文本框）
        /// </summary>
        public string StypeCode { get; set; } = string.Empty;
        
        /// <summary>
        /// PreGatherPayBill币种编码
        /// </summary>
        public string CurrencyCode { get; set; } = string.Empty;
        /// <summary>
        /// 计算方式
        /// </summary>
        public int calcType { get; set; }

        /// <summary>
        /// 是否标准价
        /// </summary>
        public bool IsStandardMoney { get; set; }
    }
}
