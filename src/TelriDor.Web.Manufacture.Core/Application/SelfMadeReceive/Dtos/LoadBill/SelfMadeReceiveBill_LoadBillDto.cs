using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill
{
    /// <summary>
    /// 产成品自制入库单-载入
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeReceiveBill_Product_LoadBillDto : BillBase_DetailsModel, IBillSerialEntityAgreeOn, IPtypePropertyAgreeOn
    {
        /// <summary>
        ///  任务单单据唯一编号
        /// </summary>
        public long TaskBillNumberID { get; set; }

        /// <summary>
        /// 任务单ID
        /// </summary>
        public int TaskBillID { get; set; }

        /// <summary>
        /// 任务类型 product,material
        /// </summary>
        public int TaskBillType { get; set; }

        /// <summary>
        /// 任务单明细ID
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 入库车间ID
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 入库车间名称
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 入库货位ID
        /// </summary>
        public int CargoId { get; set; }

        /// <summary>
        /// 入库货位名称
        /// </summary>
        public string CargoFullName { get; set; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 工序名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 分支机构ID名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 任务单号
        /// </summary>
        public string TaskBillCode { get; set; }

        /// <summary>
        /// 调出单ID
        /// </summary>
        public int DispatchBillID { get; set; }

        /// <summary>
        /// 调出单类型
        /// </summary>
        public int DispatchBillType { get; set; }

        /// <summary>
        ///  调出单单据唯一编号
        /// </summary>
        public long DispatchBillNumberID { get; set; }

        /// <summary>
        /// 产品生产计划单BIllID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 产品生产计划单BIllType
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        ///  产品生产计划单单据唯一编号
        /// </summary>
        public long FromBillNumberID { get; set; }


        /// <summary>
        /// 来源报废交换单BillID
        /// </summary>
        public int FromFailBillID { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 入库类型 SelfMadeType 计划入库8 意外入库9
        /// </summary>
        public int SelfMadeType { get; set; }

        /// <summary>
        /// 领料状态：领料中，已领料：
        /// </summary>
        public string ReceiveState { get; set; }

        /// <summary>
        /// 工序类型 W,D,M;
        /// </summary>
        public int FinishType { get; set; }

        /// <summary>
        /// Together with FloatUnit, FloatUid and floatqty, this gives the quantity in a
        /// non-standard unit, alongside Qty in the base unit Uid.
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        public string FloatUnit { get; set; }

        public int FloatUid { get; set; }

        /// <summary>
        /// Lower-case name, unlike FloatQty in the material DTO. Check any mapping or lookup that
        /// matches on property name before renaming.
        /// </summary>
        public decimal floatqty { get; set; }

        /// <summary>
        /// 备注信息1
        /// </summary>
        public string Remarks { get; set; }

        #region 产品：数量 = 成本计价数量
        /// <summary>
        /// 产品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 产品编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 产品物料类型ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 产品物料类型：当前用于入库打印标签
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 产品物料类型：当前用于入库打印标签
        /// </summary>
        public int ItemTypeid { get; set; }

        /// <summary>
        /// 单位ID
        /// </summary>
        public int Uid { get; set; }

        /// <summary>
        /// 单位编号
        /// </summary>
        public string MunitCode { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 生产数量
        /// </summary>
        public decimal TaskQty { get; set; }

        /// <summary>
        /// 已入库数量
        /// </summary>
        public decimal ReachQty { get; set; }

        /// <summary>
        /// 工时
        /// </summary>
        public decimal ActualTime { get; set; }

        /// <summary>
        /// 固定成本
        /// </summary>
        public decimal FixedCostPrice { get; set; }

        /// <summary>
        /// 材料成本
        /// </summary>
        public decimal ProductTotal { get; set; }

        /// <summary>
        /// 单价=成本单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 总价=成本
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 成本计价方式 0 标准成本；1 实际成本；2 计划成本
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 启用序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列号数量
        /// </summary>
        public int SerialCount { get; set; }

        /// <summary>
        /// 是否组套产品
        /// </summary>
        public int Iscombinationproduct { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// Serial numbers entered for this row. IfSerial says whether the product uses them, and
        /// SerialCount holds how many are expected.
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 保留字段设置
        /// </summary>
        public string Remarks2 { get; set; }
        #endregion

        /// <summary>
        /// 辅助数量 = 自制入库数量
        /// </summary>
        public decimal MaterialQty { get; set; }
        /// <summary>
        /// 来源销售订单唯一单号
        /// </summary>
        public long SaleOrderBillnumberId { get; set; }
        /// <summary>
        /// 来源销售订单类型
        /// </summary>
        public int SaleOrderBillType { get; set; }
        /// <summary>
        /// 来源销售订单 用于打印条码
        /// </summary>
        public string SaleOrderBillcode { get; set; }  = "";
		/// <summary>
		/// 来自生产计划单BillType
		/// </summary>
		public int PlanBillType { get; set; }

		/// <summary>
		/// 来自生产计划单BillID
		/// </summary>
		public long PlanBillnumberId { get; set; }

		/// <summary>
		/// 生产计划单号
		/// </summary>
		public string PlanBillCode { get; set; } = "";
		/// <summary>
		/// 调出单据单号
		/// </summary>
		public string DispatchBillCode { get; set; } = "";

		/// <summary>
		/// 上游单据单号
		/// </summary>
		public string FromBillCode { get; set; } = "";

		/// <summary>
		/// Expected serial number length for this product. It is read together with IfSerial and
		/// Serial.
		/// </summary>
		public int SerialLength { get; set; }

        /// <summary>
        /// Plain bools here, while IfSerial and the material DTO's IfUseGoodsNum are ints. Keep the
        /// type when copying between the two DTOs.
        /// </summary>
        public bool IsService { get; set; }
        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        /// Defaults to an empty string, so it is null only when something assigns null.
        /// </summary>
        public string EfullName { get; set; } = "";

        /// <summary>
        /// Defaults to an empty string, like EfullName.
        /// </summary>
        public string BfullName { get; set; } = "";

        /// <summary>
        /// 其他费用
        /// </summary>
        public decimal OtherFee { get; set; }

        /// <summary>
        /// 分摊系数
        /// </summary>
        public decimal ShareRate { get; set; }
        /// <summary>
        /// 产品属性类型
        /// </summary>
        public int Producttype { get; set; }
        /// <summary>
        /// 主产品ID,自制入产成入库单根据此字段来写联产品附加费用
        /// </summary>
        public int MainProductPID { get; set; }
        /// <summary>
        /// 主产品编码
        /// </summary>
        public string MainProductUsercode { get; set; }
        /// <summary>
        /// 主产品名称
        /// </summary>
        public string MainProductName { get; set; }

        /// <summary>
        /// 单据类型，用于处理退货逻辑业务
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 1任务单工序产出，2派工单工序产出，3工序汇总工序产出
        /// </summary>
        public int ProcedureType { get; set; }
	}

    /// <summary>
    /// 材料自制入库单-载入材料
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeReceiveBill_Material_LoadBillDto : BillBase_DetailsModel, IBillSerialEntityAgreeOn
    {
		/// <summary>
		/// 来源单号唯一单号
		/// </summary>
		public long FromBillNumberID { get; set; }

		/// <summary>
		/// 来源单号类型
		/// </summary>
		public int FromBillType { get; set; }

		/// <summary>
		/// 来源单号ID
		/// </summary>
		public long FromBillID { get; set; }

		/// <summary>
		/// 任务单ID
		/// </summary>
		public long TaskBillNumberID { get; set; }

        /// <summary>
        /// Row of the task bill this material belongs to. The product DTO describes the same name
        /// as the task bill detail ID.
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// Typed as the BillType enum here, but as int in the product DTO. Copying between them
        /// needs an explicit cast.
        /// </summary>
        public BillType TaskBillType { get; set; }

        /// <summary>
        /// Detail row ID on the task bill, stored as long.
        /// </summary>
        public long TaskProductDetailID { get; set; }

        /// <summary>
        /// Long here, int in the product DTO. Narrowing a value above int.MaxValue when copying
        /// overflows or truncates.
        /// </summary>
        public long TaskBillID { get; set; }

        /// <summary>
        /// Branch ID, shown with SFullName.
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// Display name for SID. It is carried with the ID, not looked up from it.
        /// </summary>
        public string SFullName {  get; set; }

        /// <summary>
        /// Workshop ID, shown with WFullName.
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// Display name for WID. It is carried with the ID, not looked up from it.
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 材料ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 材料编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 材料名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 物料类型ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 辅助单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 辅助单位编号
        /// </summary>
        public string MunitCode { get; set; }

        /// <summary>
        /// 辅助单位名称
        /// </summary>
        public string MUnit { get; set; }

        /// <summary>
        /// 基本单位ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 基本单位名称
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 备注信息
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public int SelfMadeType { get; set; }

        /// <summary>
        /// 是否材料自身单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 辅助单位换算率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 非常规单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 非常规单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 非常规单位数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 禁用量
        /// </summary>
        public decimal NouseQty { get; set; }

        /// <summary>
        /// 非常规单位
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal MaterialQty { get; set; }

        /// <summary>
        /// 领料数量
        /// </summary>
        public decimal UseQty { get; set; }

        /// <summary>
        /// 任务单号
        /// </summary>
        public string TaskBillCode { get; set; }

        /// <summary>
        /// 计划成本单价
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 计划成本金额
        /// </summary>
        public decimal CostTotal { get; set; }

        /// <summary>
        /// 三合一物料类型
        /// </summary>
        public int ItemTypeid { get; set; }

        /// <summary>
        /// 单位类型
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 计价方式
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 启用序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列号数量
        /// </summary>
        public int SerialCount { get; set; }

        /// <summary>
        /// 启用货号
        /// </summary>
        public int IfUseGoodsNum { get; set; }

        /// <summary>
        /// 是否组套产品
        /// </summary>
        public int Iscombinationproduct { get; set; }

        /// <summary>
        /// Serial numbers for this material row, governed by IfSerial and SerialCount.
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// A second name field besides FullName. The two are separate properties and are not kept
        /// in sync here.
        /// </summary>
        public string PFullName { get; set; }

        /// <summary>
        /// 物料来源 自制 采购
        /// </summary>
        public string MaterialSource { get; set; }

        /// <summary>
        /// Nullable, so "no workshop quantity" (null) stays distinct from an actual zero.
        /// </summary>
        public decimal? WorkShopQty { get; set; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public int ProcedureID { get; set; }

        /// <summary>
        /// 工序编码
        /// </summary>
        public string ProcedureUsercode { get; set; }

        /// <summary>
        /// 工序名称
        /// </summary>
        public string ProcedureFullname { get; set; }

        /// <summary>
        /// 领料类型 1任务单工序，2派工单,3工序汇总单 4生产领料汇总单
        /// </summary>
        public int ProcedureType { get; set; }

        /// <summary>
        /// 产出数量
        /// </summary>
        public decimal ProductQty { get; set; }

        /// <summary>
        /// 是否已开完生产入库单
        /// </summary>
        public int IsTaskReceive { get; set; }

        /// <summary>
        /// 是否已经开完调出单
        /// </summary>
        public int IsDispatchDone { get; set; }
	}
}
