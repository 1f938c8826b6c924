namespace TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.Save
{
    #region 以下代码由工具自动生成，如需修改请使用新生成覆盖
    using TelriDor.Web.CommonModules.Validation.UserParam;
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Runtime.Serialization; //序列化的命名空间
    using System.ComponentModel.DataAnnotations;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Bill;
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.BillPublicService.UserDefine.Dto;
    using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

    /// <summary>
    /// 委外加工单的保存数据结构
    /// </summary>
    [Serializable]
    [Validator(typeof (SubcontractBackDtoValidator))]
    [Validator(typeof (BillDefineValidator))]
    public class SubcontractBackBillIndex_SaveDto : BillInputDto, IBillIndexAgreeOn
    {
        /// <summary>
        /// 单据编号（前端显示的单据编号值）
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(400 ,ErrorMessage = "单据编号超过长度限制！")]
		public string BillCode { get; set; }

        /// <summary>
        /// 单据日期（单据日期前端最高精度到天，因此此字段类型为string）
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
		public string BillDate { get; set; }

        /// <summary>
        /// 保存时间
        /// </summary>
		public DateTime CreateDate { get; set; }
        /// <summary>
        /// BillTime is stamped with the local server clock when the object is constructed, so a
        /// deserialized save model carries the time of binding rather than any value the client
        /// sent, unless the client field overrides it after construction.
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;
        /// <summary>
        /// 是否草稿
        /// </summary>
		public bool Draft { get; set; }

        /// <summary>
		/// 来源导入类型
		/// </summary>
		public int ImportType { get; set; } = -999;
        
        /// <summary>
        /// 制单人
        /// </summary>
        [Required(ErrorMessage = "制单人不能为空！")]
        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
		public int Maker { get; set; }

        /// <summary>
        /// 制单人名称（非模型属性）
        /// </summary>
		public string MakerName { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
		public int Reviser { get; set; }

        /// <summary>
        /// 修改人名称（非模型属性）
        /// </summary>
		public string ReviserName { get; set; }

        /// <summary>
        /// SID
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
		public int SID { get; set; }

        /// <summary>
        /// 机构FullName（非模型属性，来源于机构表）
        /// </summary>
		public string SFullName { get; set; }

        /// <summary>
        /// 部门DID
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
		public int? DID { get; set; }

        /// <summary>
        /// 部门FullName（非模型属性，来源于机构表）
        /// </summary>
		public string DFullName { get; set; }

        /// <summary>
        /// 其他单出入类型
        /// </summary>
		public int? OtherInOutType { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
		public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
		public string Comment { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
		public decimal? TotalQty { get; set; }

        /// <summary>
        /// 是否审
        /// </summary>
		public int IfAudit { get; set; }

        /// <summary>
        /// 出库仓库KOutID
        /// </summary>
        [Required(ErrorMessage = "出库仓库不能为空！")]
        [MinValueCompare(0, ErrorMessage = "出库仓库不能为空！")]
		public int? KOutID { get; set; }

        /// <summary>
        /// 出库仓库FullName（非模型属性）
        /// </summary>
		public string KOutFullName { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        [MinValueCompare(0, ErrorMessage = "经手人不能为空！")]
		public int? EID { get; set; }

        /// <summary>
        /// 经手人FullName（非模型属性）
        /// </summary>
		public string EFullName { get; set; }

        /// <summary>
        /// 币别
        /// </summary>
		public int CID { get; set; }

        /// <summary>
        /// 币别FullName（非模型属性）
        /// </summary>
		public string CFullName { get; set; }

        /// <summary>
        /// 币别汇率
        /// </summary>
		public decimal? Rate { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
		public decimal? Tax { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
		public decimal? TotalMoney { get; set; }

        /// <summary>
        /// 本位币总金额
        /// </summary>
		public decimal? NTotalMoney { get; set; }

        /// <summary>
        /// 提前提醒天数
        /// </summary>
		public int? AlertDay { get; set; }

        /// <summary>
        /// 账期
        /// </summary>
		public int Period { get; set; }

        /// <summary>
        /// 委外加工单位
        /// </summary>
        [Required(ErrorMessage = "委外加工单位不能为空！")]
        [MinValueCompare(0, ErrorMessage = "委外加工单位不能为空！")]
		public int? DealBID { get; set; }

        /// <summary>
        /// 委外加工单位名称（非模型属性）
        /// </summary>
		public string DealBName { get; set; }

        /// <summary>
        /// 委外结算单位
        /// </summary>
        [Required(ErrorMessage = "委外结算单位不能为空！")]
        [MinValueCompare(0, ErrorMessage = "委外结算单位不能为空！")]
		public int? BID { get; set; }

        /// <summary>
        /// 委外结算单位名称（非模型属性）
        /// </summary>
		public string BFullName { get; set; }

        /// <summary>
        /// InTotalMoney
        /// </summary>
		public decimal? TotalInMoney { get; set; }

        /// <summary>
        /// NInTotalMoney
        /// </summary>
		public decimal? NTotalInMoney { get; set; }

        /// <summary>
        /// IfMulAccount
        /// </summary>
		public int IfMulAccount { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
		public int? AID { get; set; }

        /// <summary>
        /// 多账户明细(AType编码、Account编码、AccountCurrencyToPayFor本币金额)需要根据前端提交的数据进行相关逻辑处理
        /// </summary>
		public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
		public decimal? PreferenceMoney { get; set; }

        /// <summary>
        /// 本币优惠金额
        /// </summary>
		public decimal? NPreferenceMoney { get; set; }

        /// <summary>
        /// 产品明细
        /// </summary>
        public List<SubcontractBackBill_Product_SaveDto> Products { get; set; }

        /// <summary>
        /// 半成品明细
        /// </summary>
        public List<SubcontractBackBill_Material_SaveDto> Details { get; set; }

        /// <summary>
		/// 自定义信息
		/// </summary>
		public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义明细信息
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 附件
        /// </summary>
		public string FileIDList { get; set; }

        /// <summary>
        /// 总费用
        /// </summary>
        public decimal TotalFee { get; set; }
        /// <summary>
        /// 总费用本位币 
        /// </summary>
        public decimal NTotalFee { get; set; }
        /// <summary>
        /// 其他费用
        /// </summary>
        public decimal OtherFee { get; set; }
        /// <summary>
        /// 其他费用本位币
        /// </summary>
        public decimal NOtherFee { get; set; }
        /// <summary>
        /// 加工费税额
        /// </summary>
        public decimal TaxMoney { get; set; }
        /// <summary>
        /// 加工费税额本位币
        /// </summary>
        public decimal NTaxMoney { get; set; }
        /// <summary>
        /// 加工费，取实际产出的加工费总和（本币，税后），非模型属性
        /// </summary>
        public decimal ProcessingCosts { get; set; }
        /// <summary>
        /// 加工费，取实际产出的加工费总和（外币，税后），非模型属性
        /// </summary>
        public decimal NProcessingCosts { get; set; }
        /// <summary>
        /// SkipVirtualStock用于是否扣减临时库存  true:不影响,false:影响
        /// </summary>
        public bool SkipVirtualStock { get; set; }

        #region IBillAgreeOn 接口实现，保存时不需要赋值的接口，前端弹出选项要求微调此参数
        /// <summary>
        /// 单据号码ID，从前端的单据元数据赋值过来，用于高级查询等场合用
        /// </summary>
        long IBillIndexAgreeOn.BillNumberID
        {
            // This explicit implementation reads and writes the base class field, so the interface
            // and the inherited BillNumberID always share one value; assigning through either path
            // changes both.
            get { return base.BillNumberID; }
            // Writing through the interface overwrites the base value directly, which is how
            // server code can fill the number ID without exposing a separate public setter on this
            // class.
            set { base.BillNumberID = value; }
        }
        /// <summary>
        /// 单据类型，自动赋值，不能截取客户端的任何数据
        /// </summary>
        BillType IBillIndexAgreeOn.BillType
        {
            // BillType is reached only through the interface cast or the base class, so the client
            // cannot bind a different bill type under a property of this name on the save model.
            get { return base.BillType; }
            // Server code sets the bill type here after binding; because storage is the base
            // field, any later read through the base sees the same type.
            set { base.BillType = value; }
        }
        #endregion IBillAgreeOn 接口实现

        /// <summary>
        /// 是否修改原材料用量
        /// </summary>
        public int ModifyProductionMaterialQty { get; set; }
    }
    #endregion
}
