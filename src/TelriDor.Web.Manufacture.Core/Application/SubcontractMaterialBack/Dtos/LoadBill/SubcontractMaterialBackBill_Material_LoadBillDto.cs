using System;
using TelriDor;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models;
using Galbenia.Web.Ajax;


namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.LoadBill
{
    /// <summary>
    /// Material line returned when loading a bill; it adds the source-order quantities the client
    /// needs to work out how much can still be returned.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractMaterialBackBill_Material_LoadBillDto:BillBase_DetailsModel, IDto, IBillDetailsIDAgreeOn, IBillDetailsIDAgreeOn<int>, IPtypeEntityAgreeOn_Int, IBillDetailsMQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn, IBillDetailsFloatQtyPropertyAgreeOn, IBillSerialEntityAgreeOn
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
        
        /// <summary>
        /// Item the line refers to.
        /// </summary>
        public int PID { get; set; }
        
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        
        /// <summary>
        /// 累计委外退货主数量
        /// </summary>
        public decimal BackMQty { get; set; }
        
        /// <summary>
        /// 计价单位数量
        /// </summary>
        public decimal BackQty { get; set; }
        
        /// <summary>
        /// 原始单据数量
        /// </summary>
        public decimal TaskQty { get; set; }
        
        /// <summary>
        /// 原始单据辅助数量
        /// </summary>
        public decimal TaskFloatQty { get; set; }
        
        /// <summary>
        /// 新增委外退料数量
        /// </summary>
        public decimal AddBackQty { get; set; }
        
        /// <summary>
        /// 新增委外退料辅助数量
        /// </summary>
        public decimal AddBackFloatQty { get; set; }
        
        /// <summary>
        /// Length of the serial number for serialized items.
        /// </summary>
        public int SerialLength { get; set; }
        
        /// <summary>
        /// 计价单位内码
        /// </summary>
        public int UID { get; set; }
        
        /// <summary>
        /// 主计量单位内码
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
        /// 加工单内码
        /// </summary>
        public long PlanBillNumberID { get; set; }
        
        /// <summary>
        /// 加工单类型
        /// </summary>
        public int PlanBillType { get; set; }
        
        /// <summary>
        /// 加工单号
        /// </summary>
        public string PlanBillCode { get; set; }
        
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
        /// 主计量单位编码
        /// </summary>
        public string MUserCode { get; set; }
        
        /// <summary>
        /// 主计量单位名称
        /// </summary>
        public string MFullName { get; set; }
        
        /// <summary>
        /// 委外类型
        /// </summary>
        public int SubcontractType { get; set; }
        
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
        /// Name of the main unit given by MUID.
        /// </summary>
        public string MUnit { get; set; }
        
        /// <summary>
        /// 输入模式
        /// </summary>
        public bool IsBaseUnitID
        {
            get;
            set;
        }
        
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
        /// 辅助计价单位描述
        /// </summary>
        public string FloatUnitMsg { get; set; }
        
        /// <summary>
        /// 辅助计价单位
        /// </summary>
        public string FloatUnit { get; set; }
        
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
        /// 累计委外退料数量
        /// </summary>
        public decimal? SubcontractQty { get; set; }
        
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        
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
        /// Serial numbers kept as a single string, as in the save DTO.
        /// </summary>
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        /// <summary>
        /// Tells where the material line came from.
        /// </summary>
        public string MaterialSource { get; set; }
        /// <summary>
        /// Product line on the source order that this material belongs to.
        /// </summary>
        public int TaskProductID { get; set; }
        /// <summary>
        /// Loaded lines default to drafts until the data sets them.
        /// </summary>
        public bool Draft { get; set; } = true;
        }
}
