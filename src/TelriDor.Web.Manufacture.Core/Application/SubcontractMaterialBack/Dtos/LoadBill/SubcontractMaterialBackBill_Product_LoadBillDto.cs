using System;
using TelriDor.Web.Models.Bill;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.LoadBill
{
    /// <summary>
    /// Product line returned when loading a bill; it carries source-order totals and pricing that
    /// the save DTO does not send back.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractMaterialBackBill_Product_LoadBillDto: BillBase_DetailsModel
    {
        /// <summary>
        /// Costing method used for this line.
        /// </summary>
        public int CostingMethod { get; set; }
        
        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal FloatQty { get; set; }
        
        /// <summary>
        /// 辅助计价单位内码
        /// </summary>
        public int FloatUID { get; set; }
        public string FloatUnit { get; set; }
        
        /// <summary>
        /// 浮动系数
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        
        /// <summary>
        /// 产品名称
        /// </summary>
        public string FullName { get; set; }
        
        /// <summary>
        /// 是否序列产品
        /// </summary>
        public int IfSerial { get; set; }
        
        /// <summary>
        /// 是否库存管理
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
        
        /// <summary>
        /// 是否服务
        /// </summary>
        public bool IsService { get; set; }
        
        public int PID { get; set; }
        
        /// <summary>
        /// 原始累计需求量
        /// </summary>
        public decimal TaskQty { get; set; }
        
        /// <summary>
        /// 原始累计需求辅助量
        /// </summary>
        public decimal TaskFloatQty { get; set; }
        
        /// <summary>
        /// 累计检验量
        /// </summary>
        public decimal ReachQty { get; set; }
        
        /// <summary>
        /// 累计检验辅助量
        /// </summary>
        public decimal ReachFloatQty { get; set; }
        
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        
        /// <summary>
        /// Length of the serial number for serialized items.
        /// </summary>
        public int SerialLength { get; set; }
        
        /// <summary>
        /// 计价单位内码
        /// </summary>
        public int UID { get; set; }
        
        /// <summary>
        /// 计量单位内码
        /// </summary>
        public string MunitCode { get; set; }
        public string Unit { get; set; }
        
        /// <summary>
        /// 存货代码
        /// </summary>
        public string UserCode { get; set; }
        
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        
        /// <summary>
        /// 原始订单内码
        /// </summary>
        public long TaskBillNumberID { get; set; }
        
        /// <summary>
        /// 原始单据类型
        /// </summary>
        public int TaskBillType { get; set; }
        
        /// <summary>
        /// 原始单据内码
        /// </summary>
        public int TaskBillID { get; set; }
        
        /// <summary>
        /// 原始单据号
        /// </summary>
        public string TaskBillCode { get; set; }
        
        /// <summary>
        /// 原始单据日期
        /// </summary>
        public string TaskBillDate { get; set; }
        
        /// <summary>
        /// Processing bill number, type and code for this line.
        /// </summary>
        public long PlanBillNumberID { get; set; }
        
        public int PlanBillType { get; set; }
        
        public string PlanBillCode { get; set; }
        
        /// <summary>
        /// 委外订单号
        /// </summary>
        public string SubcontractNo { get; set; }
        
        /// <summary>
        /// 业务单据内码
        /// </summary>
        public long SaleOrderBillNumberID { get; set; }
        
        /// <summary>
        /// 业务单据类型
        /// </summary>
        public int SaleOrderBillType { get; set; }
        /// <summary>
        /// Code of the linked business bill.
        /// </summary>
        public string SaleOrderBillcode { get; set; }
        
        /// <summary>
        /// Item the line refers to.
        /// </summary>
        public int ItemID { get; set; }
        
        public int ItemTypeid { get; set; }
        
        /// <summary>
        /// 产品规格
        /// </summary>
        public string ItemName { get; set; }
        
        /// <summary>
        /// 委外加工单位
        /// </summary>
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        
        /// <summary>
        /// 仓库
        /// </summary>
        public int KID { get; set; }
        public string KFullName { get; set; }
        
        /// <summary>
        /// 货位
        /// </summary>
        public int CargoID { get; set; }
        public string CargoFullName { get; set; }
        
        /// <summary>
        /// 委外类型
        /// </summary>
        public int SubcontractType { get; set; }
        
        /// <summary>
        /// 不含税单价
        /// </summary>
        public decimal Price { get; set; }
        
        /// <summary>
        /// 不含税小计
        /// </summary>
        public decimal NTotal { get; set; }
        
        /// <summary>
        /// 含税总额
        /// </summary>
        public decimal Total { get; set; }
        
        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }
        
        /// <summary>
        /// 本位币不含税单价
        /// </summary>
        public decimal NPrice { get; set; }
        
        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal TaxPrice { get; set; }
        
        /// <summary>
        /// 本位币含税单价
        /// </summary>
        public decimal NTaxPrice { get; set; }
        
        /// <summary>
        /// 含税金额
        /// </summary>
        public decimal TaxTotal { get; set; }
        
        /// <summary>
        /// 本位币含税金额
        /// </summary>
        public decimal NTaxTotal { get; set; }
        
        /// <summary>
        /// 税额
        /// </summary>
        public decimal TaxMoney { get; set; }
        
        /// <summary>
        /// 本位币税额
        /// </summary>
        public decimal NTaxMoney { get; set; }
        
        /// <summary>
        /// 辅助计价单位描述
        /// </summary>
        public string FloatUnitMsg { get; set; }
        
        /// <summary>
        /// 出厂编号
        /// </summary>
        public string GoodsNumber { get; set; }
        
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        
        /// <summary>
        /// 失效日期
        /// </summary>
        public string ValidDate { get; set; }
        
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        
        /// <summary>
        /// Branch.
        /// </summary>
        public int SID { get; set; }
        
        /// <summary>
        /// 红字否
        /// </summary>
        public int RedWord { get; set; }
        
        /// <summary>
        /// 关联成品行号
        /// </summary>
        public int RelativeProductRowID { get; set; }
        /// <summary>
        /// Product line on the source order that this line came from.
        /// </summary>
        public int TaskProductID { get; set; }
        public bool Draft { get; set; } = true;
        /// <summary>
        /// Marks this line as a product line instead of a material line; defaults to true.
        /// </summary>
        public bool IsProduct { get; set; } = true;
        }
}
