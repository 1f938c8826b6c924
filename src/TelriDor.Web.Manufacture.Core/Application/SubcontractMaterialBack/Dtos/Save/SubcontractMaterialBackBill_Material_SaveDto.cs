using System;
using TelriDor;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.Save
{
    /// <summary>
    /// Material line sent when saving; keys are lower-cased on serialization because of
    /// EntityClass(LowerCaseKey = true).
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractMaterialBackBill_Material_SaveDto:BillBase_DetailsModel, IDto, IBillDetailsIDAgreeOn, IBillDetailsIDAgreeOn<int>, IPtypeEntityAgreeOn_Int, IBillDetailsMQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn, IBillDetailsFloatQtyPropertyAgreeOn, IBillSerialEntityAgreeOn
    {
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
        public long TaskBillID { get; set; }
        
        /// <summary>
        /// 原始单据号
        /// </summary>
        public string TaskBillCode { get; set; }

        /// <summary>
        /// Item the line refers to.
        /// </summary>
        public int PID { get; set; }
        
        /// <summary>
        /// 存货代码
        /// </summary>
        public string UserCode { get; set; }
        
        /// <summary>
        /// 存货名称
        /// </summary>
        public string FullName { get; set; }
        
        public int ItemID { get; set; }
        
        public int ItemTypeid { get; set; }
        
        /// <summary>
        /// 产品规格
        /// </summary>
        public string ItemName { get; set; }
        
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        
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
        /// When set, InputCostPrice is the cost the user typed in for this line.
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        public decimal InputCostPrice { get; set; }
        
        /// <summary>
        /// 计价单位内码
        /// </summary>
        public int UID { get; set; }
        
        /// <summary>
        /// 单位成本
        /// </summary>
        public decimal CostPrice { get; set; }
        
        /// <summary>
        /// 成本
        /// </summary>
        public decimal CostTotal { get; set; }
        
        /// <summary>
        /// 主计量单位
        /// </summary>
        public int MUID { get; set; }
        
        /// <summary>
        /// 输入模式
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        
        /// <summary>
        /// 换算率
        /// </summary>
        public decimal MUnitRate { get; set; }
        
        /// <summary>
        /// 换算关系
        /// </summary>
        public string MUnitMsg { get; set; }
        
        /// <summary>
        /// 主数量
        /// </summary>
        public decimal MQty { get; set; }
        
        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal FloatQty { get; set; }
        
        /// <summary>
        /// 浮动系数
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        
        /// <summary>
        /// 辅助计价单位内码
        /// </summary>
        public int FloatUID { get; set; }
        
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
        /// 分支机构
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
        /// Serial numbers for the line, kept as a single string.
        /// </summary>
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        /// <summary>
        /// Costing method used for this line.
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// New lines start as drafts unless the caller clears this.
        /// </summary>
        public bool Draft { get; set; } = true;

        }
}
