using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.Api.OtherParameterTask.Models;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.Api.OtherParameterTask.SubcontractTaskBill.Dto
{
    /// <summary>
    /// Input for saving a subcontract task bill.
    /// </summary>
    public class ApiSubcontractTaskInput
    {
        /// <summary>
        /// 单据唯一ID
        /// </summary>
        public long BillNumberId { get; set; } = 0;

        /// <summary>
        /// BillType has no default, so it stays 0 unless the client sets it.
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>

        public int Maker { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 损耗率（固定整个单据的合同金额）
        /// 已分包数量=工单单号下工序已分包数量之和*(1+损耗率+20%)
        /// 已分包预估成本=工单单号下工序已分包预估成本之和*(1+损耗率+20%)
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 币种币种出缺所有的默认1
        /// </summary>
        public int CID { get; set; } = 1;

        /// <summary>
        /// 币别汇率
        /// </summary>
        public int Rate { get; set; } = 1;

        /// <summary>
        /// 子表记录
        /// </summary>
        public List<ApiSubcontractTaskDetailinput> details { get; set;}

    }

    /// <summary>
    /// One detail line of a subcontract task bill. Amounts are nullable, so a field the client
    /// leaves out stays null.
    /// </summary>
    public class ApiSubcontractTaskDetailinput
    {
        /// <summary>
        /// 单据唯一ID
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 明细ID
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 计价数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 浮动单位数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal? Price { get; set; }
        /// <summary>
        /// 本位币含税单价
        /// </summary>
        public decimal? NPrice { get; set; }
        /// <summary>
        /// 折扣价税合计
        /// </summary>
        public decimal? Total {  get; set; }
        /// <summary>
        /// 本位币折扣价税合计
        /// </summary>
        public decimal? NTotal { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal? Tax { get; set; }
       
        /// <summary>
        /// 税金单价
        /// </summary>
        public decimal? TaxPrice { get; set; }
        /// <summary>
        /// 本位币税金单价
        /// </summary>
        public decimal? NTaxPrice { get; set; }

        /// <summary>
        /// 税款
        /// </summary>
        public decimal? TaxMoney { get; set; }

        /// <summary>
        /// 本位币税款
        /// </summary>
        public decimal? NTaxMoney { get; set; }

        /// <summary>
        /// 税金
        /// </summary>
        public decimal? TaxTotal {  get; set; }
        /// <summary>
        /// 本位币税金
        /// </summary>
        public decimal? NTaxTotal {  get; set; }
       

        public string Remarks { get; set; }
    }
}
