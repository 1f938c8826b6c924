using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save
{
    /// <summary> 
    /// 委外及未匹配生产任务收货单  
    /// </summary> 
    [Serializable]
    [Validator(typeof(SubcontractReceiveDtoValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class SubcontractReceiveBillIndex_SaveDto : BillInputDto, IBillIndexAgreeOn
    {
        /// <summary>
        /// Parameterless constructor with no body, so a new instance keeps only the property
        /// initializers below (CreateDate, ImportType, BillTime). It also gives serializers and
        /// model binders a public constructor to call.
        /// </summary>
        public SubcontractReceiveBillIndex_SaveDto() { }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(400, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }


        /// <summary>
        /// Set from the local clock when the object is built, not when the bill is saved. A
        /// deserializer or caller that supplies a value overwrites it, so the stored time is
        /// whatever arrives last.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Defaults to -999 rather than 0, so code reading this can tell a value that was never set
        /// from any real import type the caller sends. Keep the sentinel if you change the type or
        /// the default, because any comparison against -999 depends on it.
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;

        /// <summary>
        /// Finished product rows. No initializer, so this is null unless the caller or binder fills
        /// it. Code that loops over it must handle null as well as an empty list.
        /// </summary>
        public List<SubcontractReceiveBill_Product_SaveDto> Products { get; set; }

        /// <summary>
        /// Material rows. Like Products, this has no initializer and may be null. Each material row
        /// carries RelativeProductRowID, which ties it to a product row by row number.
        /// </summary>
        public List<SubcontractReceiveBill_Material_SaveDto> Details { get; set; }

        /// <summary>
        /// 分支机构内码
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }

        /// <summary>
        /// 分支机构名称
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }

        /// <summary>
        /// 入库仓库内码
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "入库仓库不能为空！")]
        public int KInId { get; set; }

        /// <summary>
        /// 入库仓库名称
        /// </summary>
        [Required(ErrorMessage = "入库仓库不能为空！")]
        public string KInFullName { get; set; }

        /// <summary>
        /// Switches on the conditional checks for the outgoing warehouse: KOutID and KOutFullName
        /// are required only when this is true. When it is false, those two fields are not
        /// validated at all.
        /// </summary>
        public bool IsAutoGenerateMaterBill { get; set; }

        /// <summary>
        /// True only when automatic material bills are requested and the global
        /// UserConfigSetting.mngcargospace flag is on. This is what makes CargoID and CargoFullName
        /// required, so the same DTO can pass or fail depending on that global setting at
        /// validation time. For example, with IsAutoGenerateMaterBill true and mngcargospace false,
        /// the cargo fields are not checked.
        /// </summary>
        public bool IsAutoGenerateMaterBillAndCargo => IsAutoGenerateMaterBill && UserConfigSetting.mngcargospace;

        /// <summary>
        /// 仓库内码
        /// </summary>
        [CustomRequiredMinValueCompare(nameof(IsAutoGenerateMaterBill), true, 0, ErrorMessage = "出库仓库不能为空！")]
        public int KOutID { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        [CustomRequiredValidation(nameof(IsAutoGenerateMaterBill), true, ErrorMessage = "出库仓库不能为空！")]
        public string KOutFullName { get; set; }


        /// <summary>
        /// 货位内码
        /// </summary>
        [CustomRequiredMinValueCompare(nameof(IsAutoGenerateMaterBillAndCargo), true, 0, ErrorMessage = "请选择货位！")]
        public int CargoID { get; set; }

        /// <summary>
        /// 货位名称
        /// </summary>
        [CustomRequiredValidation(nameof(IsAutoGenerateMaterBillAndCargo), true, ErrorMessage = "请选择货位！")]
        public string CargoFullName { get; set; }

        /// <summary>
        /// 业务员内码
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "经手人不能为空！")]
        public int EID { get; set; }

        /// <summary>
        /// 业务员名称
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public string EFullName { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 载入物料信息（0,代表否；1代表是）
        /// </summary>
        public int IfGetLastMatr { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }

        /// <summary>
        /// 制单人名称
        /// </summary>
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 过账人ID
        /// </summary>
        public int? Poster { get; set; }

        /// <summary>
        /// 过账人名称
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime? PostTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? CheckTime { get; set; }

        /// <summary>
        /// 部门内码
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public string DFullName { get; set; }

        /// <summary>
        /// 单据合计
        /// </summary>
        public decimal TotalQty { get; set; }


        /// <summary>
        /// 审核状态
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 付件ids：添加时候，为空或者null，后台来加上逗号 如me123
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 是否允许跨仓库修改 前台不用传
        /// </summary>
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// 其它出入库类型：0 其它出库 1 其它入库 2 赠品出库 3 赠品入库 4 领用入库 5 领用出库(配货出库) 非以上5种情况：入出库单据上不显示其它出入库类型
        /// </summary>
        public int OtherInOutType { get; set; }

        /// <summary>
        /// 草稿标志 是否置为草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 客户内码
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        public string CFullName { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 总本币金额
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 往来单位内码
        /// </summary>
        public int? BID { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 交易往来单位内码
        /// </summary>
        public int? DealBID { get; set; }

        /// <summary>
        /// 交易往来单位名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 账户内码
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 优惠本位币金额
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 是否启用多账户
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// 多账户分账集合
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 总入库金额
        /// </summary>
        public decimal? TotalInMoney { get; set; }

        /// <summary>
        /// 总入库本币金额
        /// </summary>
        public decimal? NTotalInMoney { get; set; }

        /// <summary>
        /// 提醒时间_天
        /// </summary>
        public int? AlertDay { get; set; }


        /// <summary>
        /// 加工费金额
        /// </summary>
        public decimal ProcessingCosts { get; set; }

        /// <summary>
        /// 加工费本位币金额
        /// </summary>
        public decimal NProcessingCosts { get; set; }

        /// <summary>
        /// 其他费用金额
        /// </summary>
        public decimal OtherFee { get; set; }

        /// <summary>
        /// 其他费用本位币金额
        /// </summary>
        public decimal NOtherFee { get; set; }

        /// <summary>
        /// 总费用
        /// </summary>
        public decimal TotalFee { get; set; }

        /// <summary>
        /// 总费用本位币金额
        /// </summary>
        public decimal NTotalFee { get; set; }

        /// <summary>
        ///  使用自定义价格的税额金额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        ///  使用自定义价格的税额本位币金额
        ///  </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 自定义表头
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义表体
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }



        #region 编辑单据实体新增字段

        /// <summary>
        /// 会计期
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 是否回溯更新影响库存
        /// </summary>
        public bool IfTrashInStock { get; set; }

        /// <summary>
        /// 添加、修改、删除单据时，是否级联修改生产领料单（部分生产委外）物料数量
        /// </summary>
        public bool ModifyProductionMaterialQty { get; set; }

        /// <summary>
        /// 来源单据（通用）
        /// </summary>
        public long FromBillNumberID { get; set; }


        /// <summary>
        /// 来源单据（通用）
        /// </summary>
        public int FromBillType { get; set; }

        #endregion

        /// <summary>
        /// Explicit interface implementation that maps IBillIndexAgreeOn.BillType onto the
        /// BillInputDto base member. Both names therefore refer to the same stored value.
        /// </summary>
        BillType IBillIndexAgreeOn.BillType
        {
            // Reads from base, so a BillType member added to this class later would not hide or
            // split the value the interface returns.
            get => base.BillType;
            // Writing through the interface changes the base value directly; there is no second
            // copy to keep in sync.
            set => base.BillType = value;
        }

        /// <summary>
        /// Explicit interface implementation that maps IBillIndexAgreeOn.BillNumberID onto the
        /// BillInputDto base member, so callers using the interface and the base class see one ID.
        /// </summary>
        long IBillIndexAgreeOn.BillNumberID
        {
            // Reads the base BillNumberID directly.
            get => base.BillNumberID;
            // Assigning through the interface updates the base BillNumberID, so callers that set
            // the ID via the interface and then read the base see the same value.
            set => base.BillNumberID = value;
        }
    }
}
