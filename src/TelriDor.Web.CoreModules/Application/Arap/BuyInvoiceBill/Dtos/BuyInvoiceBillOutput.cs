using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Arap.BuyInvoiceBill.Domain;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Arap.BuyInvoiceBill.Dtos
{
    /// <summary>
    /// 采购发票单据输出实体。
    /// </summary>
    [CreateMapFrom(typeof(BuyInvoiceBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class BuyInvoiceBillOutput
    {
        /// <summary>
        /// 单据单号。
        /// </summary>
        public Int64 BillNumberID { get; set; }

        /// <summary>
        /// 单据日期。
        /// </summary>
        public String BillDate { get; set; }

        /// <summary>
        /// 单据编号。
        /// </summary>
        public String BillCode { get; set; }

        /// <summary>
        /// 单据类型。
        /// </summary>
        public TelriDor.Web.Models.BillType BillType { get; set; }

        /// <summary>
        /// 发票类型。
        /// </summary>
        public int InvoiceType { get; set; }

        /// <summary>
        /// 发票代码。
        /// </summary>
        public String InvoiceCode { get; set; }

        /// <summary>
        /// 备注。
        /// </summary>
        public String Comment { get; set; }

        /// <summary>
        /// 说明。
        /// </summary>
        public String Explain { get; set; }

        /// <summary>
        /// 结算单位。
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 结算单位名称
        /// </summary>
        public String BFullName { get; set; }

        /// <summary>
        /// 经手人。
        /// </summary>
        public Int32 EID { get; set; }

        /// <summary>
        /// 经手人名称。
        /// </summary>
        public String EFullName { get; set; }

        /// <summary>
        /// 部门。
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门名称。
        /// </summary>
        public String DFullName { get; set; }

        /// <summary>
        /// 制单人。
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 制单人名称。
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// 修改人。
        /// </summary>
        public int Reviser { get; set; }

        ///<summary>最后修改时间。</summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审批时间。
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 税率。
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 合计数量。
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 合计金额。
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 价税合计。
        /// </summary>
        public decimal TaxTotalMoney { get; set; }

        /// <summary>
        /// 分支机构。
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 分支机构名称。
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 点钞金额。
        /// </summary>
        public decimal OtherTotal { get; set; }

        /// <summary>
        /// 币种。
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 币种名称。
        /// </summary>
        public string CFullName { get; set; }

        /// <summary>
        /// 汇率。
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 原币无税金额。
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 本币无税金额。
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 原币价税合计。
        /// </summary>
        public decimal NTaxTotalMoney { get; set; }

        /// <summary>
        /// 往来单位。
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 往来单位名称。
        /// </summary>
        public String DealBName { get; set; }

        /// <summary>
        /// 审核人。
        /// </summary>
        public int Auditor { get; set; }

        /// <summary>
        /// 要审核人名称。
        /// </summary>
        public String AuditorName { get; set; }

        /// <summary>
        /// 是否是年初建帐。
        /// </summary>
        public int IfYearBill { get; set; }

        /// <summary>
        /// 单据明细。
        /// </summary>
        public List<BuyInvoiceBillDetailOutput> Details = new List<BuyInvoiceBillDetailOutput>();
    }

    /// <summary>
    /// 采购发票单据明细输出实体。
    /// </summary>
    [CreateMapFrom(typeof(BuyInvoiceBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class BuyInvoiceBillDetailOutput
    {
        ///<summary>单据单号。</summary>
        public long BillNumberID { get; set; }

        ///<summary>单据类型。</summary>
        public TelriDor.Web.Models.BillType BillType { get; set; }

        ///<summary>来源单号。</summary>
        public long FromBillNumberID { get; set; }

        ///<summary>来源单据类型（系统单据）。</summary>
        public int FromBillType { get; set; }

        ///<summary>来源单据ID（订单）。</summary>
        public int FromBillID { get; set; }

        ///<summary>仓库。</summary>
        public int KID { get; set; }

        ///<summary>仓库全名。</summary>
        public string KFullName { get; set; }

        ///<summary>项目ID。</summary>
        public int PID { get; set; }

        ///<summary>计价方式。</summary>
        public int CostingMethod { get; set; }

        ///<summary>存货代码。</summary>
        public string UserCode { get; set; }

        ///<summary>存货名称。</summary>
        public string FullName { get; set; }

        ///<summary>备注。</summary>
        public string Remarks { get; set; }

        ///<summary>分支机构。</summary>
        public int SID { get; set; }

        ///<summary>分支机构名称。</summary>
        public string SFullName { get; set; }

        ///<summary>红蓝单据。</summary>
        public int RedWord { get; set; }

        ///<summary>货位。</summary>
        public int CargoID { get; set; }

        ///<summary>货位名称。</summary>
        public string CargoName { get; set; }

        ///<summary>物料ID（存货编码）。</summary>
        public int ItemID { get; set; }

        ///<summary>物料名称（存货编码）。</summary>
        public string ItemName { get; set; }

        ///<summary>存货分类ID。</summary>
        public int ItemTypeID { get; set; }

        ///<summary>货号（自动填写）。</summary>
        public string GoodsNumber { get; set; }

        ///<summary>计量单位。</summary>
        public int UID { get; set; }

        ///<summary>计量单位名称。</summary>
        public string Unit { get; set; }

        ///<summary>数量。</summary>
        public decimal Qty { get; set; }

        ///<summary>单价（基本计量单位）。</summary>
        public decimal Price { get; set; }

        ///<summary>无税单价（基本计量单位）。</summary>
        public decimal NPrice { get; set; }

        ///<summary>金额（基本计量单位）。</summary>
        public decimal Total { get; set; }

        ///<summary>无税金额。</summary>
        public decimal NTotal { get; set; }

        ///<summary>折扣（%）。</summary>
        public decimal Discount { get; set; }

        ///<summary>折扣单价（基本计量单位）。</summary>
        public decimal DiscountPrice { get; set; }

        ///<summary>无税折扣单价（基本计量单位）。</summary>
        public decimal NDiscountPrice { get; set; }

        ///<summary>折扣金额（基本计量单位）。</summary>
        public decimal DiscountTotal { get; set; }

        ///<summary>无税折扣金额（基本计量单位）。</summary>
        public decimal NDiscountTotal { get; set; }

        ///<summary>税率（%）。</summary>
        public decimal Tax { get; set; }

        ///<summary>含税单价（基本计量单位）。</summary>
        public decimal TaxPrice { get; set; }

        ///<summary>无税含税单价（基本计量单位）。</summary>
        public decimal NTaxPrice { get; set; }

        ///<summary>含税金额（基本计量单位）。</summary>
        public decimal TaxTotal { get; set; }

        ///<summary>无税含税金额（基本计量单位）。</summary>
        public decimal NTaxTotal { get; set; }

        ///<summary>税额（基本计量单位）。</summary>
        public decimal TaxMoney { get; set; }

        ///<summary>无税税额（基本计量单位）。</summary>
        public decimal NTaxMoney { get; set; }

        ///<summary>辅计量单位ID。</summary>
        public int MUID { get; set; }

        ///<summary>辅计量单位。</summary>
        public string MUnit { get; set; }

        ///<summary>是否是基础计量单位。</summary>
        public bool IsBaseUnitID { get; set; }

        ///<summary>辅计量定数量。</summary>
        public decimal MQty { get; set; }

        ///<summary>辅计量单位换算率。</summary>
        public decimal MUnitRate { get; set; }

        ///<summary>辅计量单位换算关系说明。</summary>
        public decimal MUnitMsg { get; set; }

        ///<summary>辅计量单价。</summary>
        public decimal MPrice { get; set; }

        ///<summary>辅计量无税单价。</summary>
        public decimal NMPrice { get; set; }

        ///<summary>辅计量折扣单价。</summary>
        public decimal MDiscountPrice { get; set; }

        ///<summary>辅计量无税折扣单价。</summary>
        public decimal NMDiscountPrice { get; set; }

        ///<summary>辅计量含税单价。</summary>
        public decimal MTaxPrice { get; set; }

        ///<summary>辅计量无税含税单价。</summary>
        public decimal NMTaxPrice { get; set; }

        ///<summary>浮动换算辅计量单位ID。</summary>
        public int FloatUID { get; set; }

        ///<summary>浮动单位换算率。</summary>
        public decimal FloatUnitRate { get; set; }

        ///<summary>浮动单位换算说明。</summary>
        public string FloatUnitMsg { get; set; }

        ///<summary>浮动单位名称。</summary>
        public string FloatUnit { get; set; }

        ///<summary>浮动换算数量。</summary>
        public decimal FloatQty { get; set; }

        ///<summary>显示顺序。</summary>
        public int ShowOrder { get; set; }

        ///<summary>生产日期。</summary>
        public String ProduceDate { get; set; }

        ///<summary>有效日期。</summary>
        public String ValidDate { get; set; }

    }
}
