using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial.LoadBill
{
    /// <summary>
    /// Consumed-material line of the bill, with stock location, unit conversion and cost. Keys are
    /// serialized in lower case.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeMaterialBill_Material_LoadBillDto : BillBase_DetailsModel
    {
        /// <summary>
        /// 业务类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// Unlike the product line, TaskBillType here is the BillType enum and TaskBillID is a
        /// long. Conversions between the two line types must map these widths and types explicitly.
        /// </summary>
        public long TaskBillNumberID { get; set; }
        public BillType TaskBillType { get; set; }
        /// <summary>
        /// 自制件产品工序ID
        /// </summary>
        public long ProductDetailID { get; set; }
        /// <summary>
        /// 自链接ID
        /// </summary>
        public long TaskBillID { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 车间ID
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 车间名称
        /// </summary>
        public string WFullName { get; set; }
        /// <summary>
        /// 产品档案ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 产品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 主材料编码
        /// </summary>
        public string MUserCode { get; set; }
        /// <summary>
        /// 主材料名称
        /// </summary>
        public string MFullName { get; set; }
        /// <summary>
        /// 项目ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 项目类型ID
        /// </summary>
        public int ItemTypeid { get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 主单位数量
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// AccountQty is nullable and is separate from Qty and MQty. Null means no value was
        /// supplied, which is not the same as zero.
        /// </summary>
        public decimal? AccountQty { get; set; }
        /// <summary>
        /// 计划数量
        /// </summary>
        public decimal TaskQty { get; set; }
        /// <summary>
        /// 计划辅助数量
        /// </summary>
        public decimal TaskFloatQty { get; set; }
        /// <summary>
        /// 追加数量
        /// </summary>
        public decimal AddQty { get; set; }
        /// <summary>
        /// 追加辅助数量
        /// </summary>
        public decimal AddFloatQty { get; set; }
        /// <summary>
        /// 主单位ID
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 主单位名称
        /// </summary>
        public string MUnit { get; set; }
        /// <summary>
        /// 主单位编码
        /// </summary>
        public string MunitCode { get; set; }
        /// <summary>
        /// 单位ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 自制件计划类型
        /// </summary>
        public int SelfMadeType { get; set; }
        /// <summary>
        /// 是否是主单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 主单位换算率
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 辅助单位
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅助单位
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 辅助单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// TaskBillCode is the code of the parent task bill, for display alongside
        /// TaskBillNumberID.
        /// </summary>
        public string TaskBillCode { get; set; }
        /// <summary>
        /// 成本核算方式1-平均法 2-先进先出 3-自定义 4-计划价格 
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 来源材料行ID
        /// </summary>
        public int RelativeProductRowID { get; set; }
        /// <summary>
        /// 来源材料(0-系统外,1-系统内)
        /// </summary>
        public string MaterialSource { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 货位名称
        /// </summary>
        public string CargoFullName { get; set; }
        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal CostTotal { get; set; }
        /// <summary>
        /// 是否启用序列号(0-不启用，1-启用)
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// IfUseGoodsNum is a bool here, while serial tracking uses the int flag IfSerial.
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
        public bool IsService { get; set; }
        /// <summary>
        /// 自制件计划单ID
        /// </summary>
        public int TaskProductID { get; set; }
       
        /// <summary>
        /// ProduceDate and ValidDate are strings, as on the product line, and are passed through as
        /// given.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        /// <summary>
        /// 配置的商品编号(商品编号机制勾选启用中的三个商品才可配置排产)
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 工序档案编号
        /// </summary>
        public string ProcedureUsercode { get; set; }
        /// <summary>
        /// 工序档案名称
        /// </summary>
        public string ProcedureFullname { get; set; }
        /// <summary>
        /// 工序档案ID
        /// </summary>
        public int ProcedureID { get; set; }
    }
}
