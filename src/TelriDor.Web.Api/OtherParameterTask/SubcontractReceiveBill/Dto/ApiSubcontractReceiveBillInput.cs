using System.Collections.Generic;

namespace TelriDor.Web.Api.OtherParameterTask.SubcontractReceiveBill.Dto
{
    /// <summary>
    /// Request to build a subcontract receipt draft from outsourced task orders.
    /// </summary>
    public class ApiSubcontractReceiveBillInput
    {
        public long BillNumberId { get; set; }
        public int BillType { get; set; }
        public string BillCode { get; set; }
        /// <summary>
        /// 制单人 0 表示默认
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 供应商ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 入库仓库ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public int CID { get; set; } = 1;
        /// <summary>
        /// 汇率
        /// </summary>
        public int Rate { get; set; } = 1;
        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 出入库标记
        /// </summary>
        public int OtherInOutType { get; set; }
        /// <summary>
        /// 明细
        /// </summary>
        public List<ApiSubcontractReceiveDetailinput> details { get; set; }
    }
    /// <summary>
    /// 明细
    /// </summary>
    public class ApiSubcontractReceiveDetailinput
    {
        /// <summary>
        /// Copied onto the product row unchanged.
        /// </summary>
        public decimal OtherFee { get; set; }
        /// <summary>
        /// 委外任务单ID
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// Product row id within the outsourced task order; matched together with BillNumberId.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 主数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 副数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 箱唛
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 本位币单价
        /// </summary>
        public decimal? Price { get; set; }
        /// <summary>
        /// 外币单价
        /// </summary>
        public decimal? NPrice { get; set; }
        /// <summary>
        /// 本位币金额
        /// </summary>
        public decimal? Total { get; set; }
        /// <summary>
        /// 外币金额
        /// </summary>
        public decimal? NTotal { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal? Tax { get; set; }
        /// <summary>
        /// 本位币含税单价
        /// </summary>
        public decimal? TaxPrice { get; set; }
        /// <summary>
        /// 外币含税单价
        /// </summary>
        public decimal? NTaxPrice { get; set; }
        /// <summary>
        /// 税额
        /// </summary>
        public decimal? TaxMoney { get; set; }
        /// <summary>
        /// 外币税额
        /// </summary>
        public decimal? NTaxMoney { get; set; }
        /// <summary>
        /// 本位币含税金额
        /// </summary>
        public decimal? TaxTotal { get; set; }
        /// <summary>
        /// 外币含税金额
        /// </summary>
        public decimal? NTaxTotal { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

    }
}
