namespace TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.LoadBill
{
    #region 以下代码由工具自动生成，如需修改请使用新生成覆盖
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.BillPublicService.UserDefine.Dto;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Bill;
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Runtime.Serialization; //序列化的命名空间

    /// <summary>
    /// 委外加工单显示模型
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class SubcontractBackBillIndex_LoadBillDto : BillBase_IndexModel, INewBillResponse, IBillUserDefineIndexAgreeOn, IBillIndexAgreeOn
    {
        /// <summary>
        /// 客户端展示界面类型
        /// </summary>
		public int GridType { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
		public bool Draft { get; set; }

        /// <summary>
        /// 红字 不保存
        /// </summary>
		public int RedWord { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
		public int SID { get; set; }

        /// <summary>
        /// 分支机构名称（非模型属性）
        /// </summary>
		public string SFullName { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
		public int DID { get; set; }

        /// <summary>
        /// 部门名称（非模型属性）
        /// </summary>
		public string DFullName { get; set; }

        /// <summary>
        /// 其他单出入类型
        /// </summary>
		public int OtherInOutType { get; set; }

        /// <summary>
        /// 其他单出入类型名称（非模型属性）
        /// </summary>
		public string OtherTypeFullname { get; set; }

        /// <summary>
        /// 附件（非模型属性）
        /// </summary>
		public int WithFile { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
		public decimal TotalQty { get; set; }

        /// <summary>
        /// 是否审
        /// </summary>
		public int IfAudit { get; set; }

        /// <summary>
        /// 出库仓库
        /// </summary>
		public int KOutID { get; set; }

        /// <summary>
        /// 出库仓库名称（非模型属性）
        /// </summary>
		public string KOutFullName { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
		public int EID { get; set; }

        /// <summary>
        /// 经手人名称（非模型属性）
        /// </summary>
		public string EFullName { get; set; }

        /// <summary>
        /// 币别ID
        /// </summary>
		public int CID { get; set; }

        /// <summary>
        /// 币别名称（非模型属性）
        /// </summary>
		public string CFullName { get; set; }

        /// <summary>
        /// 系统行
        /// </summary>
		public int SysRow { get; set; }

        /// <summary>
        /// 参照基础
        /// </summary>
		public int BasisType { get; set; }

        /// <summary>
        /// 币别汇率
        /// </summary>
		public decimal Rate { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
		public decimal Tax { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
		public decimal TotalMoney { get; set; }

        /// <summary>
        /// 本币总金额
        /// </summary>
		public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 提前提醒天数
        /// </summary>
		public int? AlertDay { get; set; }

        /// <summary>
        /// 账期
        /// </summary>
		public int Period { get; set; }

        /// <summary>
        /// 委外加工单位ID
        /// </summary>
		public int DealBID { get; set; }

        /// <summary>
        /// 委外加工单位名称（非模型属性）
        /// </summary>
		public string DealBName { get; set; }

        /// <summary>
        /// 委外结算单位ID
        /// </summary>
		public int BID { get; set; }

        /// <summary>
        /// 委外结算单位名称（非模型属性）
        /// </summary>
		public string BFullName { get; set; }

        /// <summary>
        /// 工资总额
        /// </summary>
		public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 本位币工资总额
        /// </summary>
		public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 共用账户0 明细账户1
        /// </summary>
		public int IfMulAccount { get; set; }

        /// <summary>
        /// 多账户明细
        /// </summary>
		public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 账户ID
        /// </summary>
		public int AID { get; set; }

        /// <summary>
        /// 账户名称（非模型属性）
        /// </summary>
		public string AFullName { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
		public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 本位币优惠金额
        /// </summary>
		public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 产成品
        /// </summary>
        public List<SubcontractBackBill_Product_LoadBillDto> Products { get; set; }

        /// <summary>
        /// 半成品
        /// </summary>
        public List<SubcontractBackBill_Material_LoadBillDto> Details { get; set; }

        /// <summary>
		/// 自定义信息
		/// </summary>
		public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义明细信息
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 结算类型
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 结算状态
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 应收总额
        /// </summary>
        public decimal ARTotal { get; set; }

        /// <summary>
        /// 应付总额
        /// </summary>
        public decimal APTotal { get; set; }

        /// <summary>
        /// 预收总额
        /// </summary>
        public decimal PreARTotal { get; set; }

        /// <summary>
        /// 预付总额
        /// </summary>
        public decimal PreAPTotal { get; set; }

        /// <summary>
        /// 未收款金额
        /// </summary>
        public decimal AparBalance { get; set; }

        #region IBillAgreeOn 接口实现
        /// <summary>
        /// 单据编号（前端显示的单据编号值）
        /// </summary>
		string INewBillResponse.BillCode
		{
			// Every interface member in this region forwards to the base model, so
			// INewBillResponse and IBillIndexAgreeOn views of one load model always report the
			// same code, date, type and number ID.
			get { return base.BillCode; }
			// Setting BillCode through the new-bill response writes the base field, so a code
			// assigned for a new bill is also what the index view and the page receive.
			set { base.BillCode = value; }
		}
		/// <summary>
		/// 单据日期（单据日期前端最高精度到天，因此此字段类型为string）
		/// </summary>
		string INewBillResponse.BillDate
		{
			// BillDate stays a string end to end, matching the save model, so no date parsing or
			// time zone shift happens between load and save.
			get { return base.BillDate; }
			set { base.BillDate = value; }
		}
		/// <summary>
		/// 单据类型
		/// </summary>
		BillType INewBillResponse.BillType
		{
			// The load model keeps BillType as the enum from the base, while each detail row
			// exposes BillType as a plain int, so mapping between them needs a cast.
			get { return base.BillType; }
			set { base.BillType = value; }
		}
		/// <summary>
		/// 单据编号ID
		/// </summary>
		long INewBillResponse.BillNumberID
		{
			// BillNumberID is a long here and on both detail source fields, while ReceiveBillID
			// and TaskBillID are int; widening is safe but narrowing back would overflow large
			// values.
			get { return base.BillNumberID; }
			set { base.BillNumberID = value; }
		}
		/// <summary>
		/// 单据编号（前端显示的单据编号值）
		/// </summary>
		string IBillIndexAgreeOn.BillCode
		{
			// IBillIndexAgreeOn is implemented twice over the same base fields, so no copy step is
			// needed between the two interfaces; removing either block breaks callers that cast to
			// that interface.
			get { return base.BillCode; }
			set { base.BillCode = value; }
		}
		/// <summary>
		/// 单据日期（单据日期前端最高精度到天，因此此字段类型为string）
		/// </summary>
		string IBillIndexAgreeOn.BillDate
		{
			get { return base.BillDate; }
			set { base.BillDate = value; }
		}
		/// <summary>
		/// 单据类型
		/// </summary>
		BillType IBillIndexAgreeOn.BillType
		{
			get { return base.BillType; }
			set { base.BillType = value; }
		}
		/// <summary>
		/// 单据编号ID
		/// </summary>
		long IBillIndexAgreeOn.BillNumberID
		{
			get { return base.BillNumberID; }
			set { base.BillNumberID = value; }
		}
		/// <summary>
		/// 制单人
		/// </summary>
		int IBillIndexAgreeOn.Maker
		{
			// Maker and Reviser are public on the save model but only reachable here through the
			// interface or the base, so mapping code must read them via the base or an interface
			// cast.
			get { return base.Maker; }
			set { base.Maker = value; }
		}
		/// <summary>
		/// 制单人名称（非模型属性）
		/// </summary>
		string IBillIndexAgreeOn.MakerName
		{
			get { return base.MakerName; }
			set { base.MakerName = value; }
		}
		/// <summary>
		/// 修改人
		/// </summary>
		int IBillIndexAgreeOn.Reviser
		{
			get { return base.Reviser; }
			set { base.Reviser = value; }
		}
		/// <summary>
		/// 修改人名称（非模型属性）
		/// </summary>
		string IBillIndexAgreeOn.ReviserName
		{
			get { return base.ReviserName; }
			set { base.ReviserName = value; }
		}
		/// <summary>
		/// 保存时间
		/// </summary>
		DateTime IBillIndexAgreeOn.CreateDate
		{
			// CreateDate comes from the base class on load, while the save model declares its own
			// CreateDate, so the two classes do not share one storage location for it.
			get { return base.CreateDate; }
			set { base.CreateDate = value; }
		}
		/// <summary>
		/// 来源导入类型
		/// </summary>
		public int ImportType { get; set; } = -999;
        #endregion IBillAgreeOn 接口实现

        /// <summary>
        /// 是否修改原材料用量
        /// </summary>
        public bool ModifyProductionMaterialQty { get; set; }
    }

    /// <summary>
    /// 委外加工单全部修改显示模型
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class SubcontractBackBillIndex_AllModifyLoadBillDto : SubcontractBackBillIndex_LoadBillDto
    {
        /// <summary>
        /// 是否修改引用
        /// </summary>
        public bool IsModifyBillRefer { get; set; }
    }
    #endregion
}
