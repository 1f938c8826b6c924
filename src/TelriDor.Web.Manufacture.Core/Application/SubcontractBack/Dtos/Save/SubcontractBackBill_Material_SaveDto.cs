namespace TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.Save
{
    #region 以下代码由工具自动生成，如需修改请使用新生成覆盖
    using System;
    using System.Web;
    using System.Runtime.Serialization; //序列化的命名空间
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Bill;

    /// <summary>
    /// 委外加工单半成品明细保存模型数据结构
    /// </summary>
    [Serializable]
    public class SubcontractBackBill_Material_SaveDto : BillBase_DetailsModel, IPtypeEntityAgreeOn_Int, IBillDetailsMQtyPropertyAgreeOn, IBillDetailsFloatQtyPropertyAgreeOn
    {
        /// <summary>
        /// 单据类型 
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 源单单号ID
        /// </summary>
        public long ReceiveBillNumberID { get; set; }

        /// <summary>
        /// 源单单日期
        /// </summary>
        public string ReceiveBillDate { get; set; }

        /// <summary>
        /// 源单单号
        /// </summary>
        public string ReceiveBillCode { get; set; }

        /// <summary>
        /// 源单单类型
        /// </summary>
        public int ReceiveBillType { get; set; }

        /// <summary>
        /// 源单ID
        /// </summary>
        public int ReceiveBillID { get; set; }

        /// <summary>
        /// 来源任务单号ID
        /// </summary>
        public long TaskBillNumberID { get; set; }

        /// <summary>
        /// 来源任务单日期
        /// </summary>
        public string TaskBillDate { get; set; }

        /// <summary>
        /// 来源任务单号
        /// </summary>
        public string TaskBillCode { get; set; }

        /// <summary>
        /// 来源任务单类型
        /// </summary>
        public int TaskBillType { get; set; }

        /// <summary>
        /// 来源任务单ID
        /// </summary>
        public int TaskBillID { get; set; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public int? ItemID { get; set; }

        /// <summary>
        /// 工序名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 加工类型
        /// </summary>
        public int SubcontractType { get; set; }

        /// <summary>
        /// 成本价（本币）
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 成本金额（本币）
        /// </summary>
        public decimal CostTotal { get; set; }

        /// <summary>
        /// 物料编码码单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 是否物料编码单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 物料编码码单位转化比率, 基本单位=换算率*物料编码码单位
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 物料编码码单位转化关系（字符串描述），为前端页面显示提供
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 物料编码码单位数量 ,等于上面的参数FloatQty见此参数备注
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 辅助单位转化关系（字符串描述），为前端页面显示提供
        /// 必输的,用于转化界面上0套1只2双形式的
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 物料编码序列号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 到效日期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否红字（核销的字段） 不保存 1001未합1002红字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 该明细的相对产品ID
        /// </summary>
        public int RelativeProductRowID { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }
        //多余列
        public string Remarks1 { get; set; }
        /// <summary>
        /// Remarks1 and Remarks2 are plain extra text columns on the material row with no checks,
        /// so empty or null values pass through unchanged.
        /// </summary>
        public string Remarks2 { get; set; }

        #region IPtypeEntityAgreeOn 接口实现，保存时不需要赋值的接口，前端弹出选项要求微调此参数
        /// <summary>
        /// 辅助单位编码ID
        /// </summary>
		public int FloatUID { get; set; }
		/// <summary>
		/// 辅助单位数量
		/// </summary>
		public decimal FloatQty { get; set; }
		/// <summary>
		/// 辅助单位转化比率
		/// </summary>
		public decimal FloatUnitRate { get; set; }
		/// <summary>
		/// 物料编码mame
		/// </summary>
		public string FullName { get; set; }
		/// <summary>
		/// 是否开启序列号管理0,1
		/// </summary>
		public int IfSerial { get; set; }
		/// <summary>
		/// 否使用商品序列码管理
		/// </summary>
		public bool IfUseGoodsNum { get; set; }
		/// <summary>
		/// 是否服务类型
		/// </summary>
		public bool IsService { get; set; }
		/// <summary>
		/// 物料编码内码PID
		/// </summary>
		public int PID { get; set; }
		/// <summary>
		/// 换转成基本单位数量（以后扣减库存查找当前仓库物料)
		/// </summary>
		public decimal Qty { get; set; }
		/// <summary>
		/// 序列号规则数量
		/// </summary>
		public int SerialLength { get; set; }
		/// <summary>
		/// 基本单位ID
		/// </summary>
		public int UID { get; set; }
		/// <summary>
		/// 物料编码usercode
		/// </summary>
		public string UserCode { get; set; }
        /// <summary>
        /// 物料编码属性计价方式，前端不会提交、保存时该参数为0，其他逻辑会为其赋值
        /// </summary>
		public int CostingMethod { get; set; }
		#endregion IPtypeEntityAgreeOn 接口实现
    }
    #endregion
}
