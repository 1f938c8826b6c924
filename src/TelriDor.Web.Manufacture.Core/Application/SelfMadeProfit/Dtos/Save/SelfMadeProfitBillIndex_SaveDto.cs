/*
 * Carries a whole self-made cost bill for saving: header fields plus four row lists for materials,
 * products, procedures and fees. The three Validator attributes attach the checks run on it, and
 * SelfMadeProfitDtoValidator reads the header ids and names together with the Products, Details
 * and ProcedureFlows lists. SelfMadeProfitSaveValidator later compares IsPriceResponseRefer and
 * IsSaleOrderRefer against the stored bill, so the client must send them back unchanged. The
 * explicit interface members forward to the inherited BillType and BillNumberID.
 */
using TelriDor.Web.BasicConfigModules.Application.Dto.Common.Validation;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.Save;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.Save
{
    /// <summary>
    /// 自制件成本核算单保存对象
    /// </summary>
    [Serializable]
    [Validator(typeof(SelfMadeProfitDtoValidator))]   // 数据有效性验证
    [Validator(typeof(BillDefineValidator))]  // 验证自定义项
    [Validator(typeof(ColumnConfigValidator))]  // 验证自定义配色
    public class SelfMadeProfitBillIndex_SaveDto : BillInputDto, IBillIndexAgreeOn, IColumnLimitDto
    {
        /// <summary>
        /// Parameterless so the object can be built empty and filled property by property.
        /// </summary>
        public SelfMadeProfitBillIndex_SaveDto() { }

        //========================================属性=====================================

        #region 表头属性
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(400, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        /// <summary>
        /// Initialised to the local time when the object is constructed, so an unset CreateDate
        /// holds that time rather than DateTime.MinValue.
        /// </summary>
        DateTime createDate = DateTime.Now;
        public DateTime CreateDate
        {
            get { return createDate; }
            set { createDate = value; }
        }
        /// <summary>
        /// Held as a string, so Required only rejects a null or empty value and does not check the
        /// date format.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// Starts at -999 rather than 0 when the client does not set it.
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// Like createDate, this defaults to the construction time when not set.
        /// </summary>
        DateTime billTime = DateTime.Now;
        public DateTime BillTime
        {
            get { return billTime; }
            set { billTime = value; }
        }
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// One list for all rows, alongside the header-level UserDefineIndex.
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 自制件成本核算单物料表体集合
        /// </summary>
        public List<SelfMadeProfitBillDetail_SaveDto> Details { get; set; }

        /// <summary>
        /// 自制件成本核算单产成品表体集合
        /// </summary>
        public List<SelfMadeProfitBillProduct_SaveDto> Products { get; set; }

        /// <summary>
        /// 自制件成本核算单工序表体集合
        /// </summary>
        public List<SelfMadeProfitBillProcedureFlow_SaveDto> ProcedureFlows { get; set; }

        /// <summary>
        /// 自制件成本核算单费用表体集合
        /// </summary>
        public List<SelfMadeProfitBillFee_SaveDto> Fees { get; set; }

        /// <summary>
        /// The id and the name are annotated separately, and the validator also checks them
        /// together through stypeValidator.
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }
        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }
        //职员
        [MinValueCompare(0, ErrorMessage = "经手人不能为空！")]
        public int EID { get; set; }
        /// <summary>
        /// Paired with EID; the validator checks the id and name together.
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public string EFullName { get; set; }
        //部门；
        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }
        /// <summary>
        /// Paired with DID; the validator checks the id and name together.
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public string DFullName { get; set; }
        /// <summary>
        /// KID, BID and DealBID carry no annotations; the validator checks each only when it is
        /// non-zero, together with the matching name.
        /// </summary>
        public int KID { get; set; }
        public string KFullName { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        public int DealBID { get; set; }
        public string DealBFullName { get; set; }
        /// <summary>
        /// 工序类型
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// Kept alongside CID with no annotation.
        /// </summary>
        public string CFullName { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        //制单人
        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }
        /// <summary>
        /// Both Maker and MakerName are annotated, so a missing name fails even when the id is set.
        /// </summary>
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }
        /// <summary>
        /// Unlike Maker, Reviser and ReviserName carry no annotations.
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 审核用户
        /// </summary>
        public int Auditor { get; set; }
        /// <summary>
        /// Nullable, so an unaudited bill can leave it empty.
        /// </summary>
        public DateTime? AuditTime { get; set; }
        public DateTime? LastEstimateTime { get; set; }
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// Bill-level attachment ids; rows carry their own FileIDList.
        /// </summary>
        public string FileIDList { get; set; }
        public string ReviserName { get; set; }
        /// <summary>
        /// Plain flags sent by the client; nothing shown reads them.
        /// </summary>
        public bool Draft { get; set; }
        public bool WithFile { get; set; }
        /// <summary>
        /// 材料利润率（浮点数）
        /// </summary>
        public decimal? ProfitRate { get; set; }
        /// <summary>
        /// 税率（浮点数）
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 材料税额（浮点数）
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 合计折扣（浮点数）
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 未税金额合计（浮点数）
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 材料本位币未税金额合计（浮点数）
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 合计数量（浮点数）
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 成本合计（浮点数）
        /// </summary>
        public decimal? CostTotal { get; set; }
        /// <summary>
        /// 利润（浮点数）
        /// </summary>
        public decimal Profit { get; set; }
        /// <summary>
        /// 是否为需求形成单
        /// </summary>
        public bool IsPriceResponseRefer { get; set; }
        /// <summary>
        /// 是否为销售订单形成单
        /// </summary>
        public bool IsSaleOrderRefer { get; set; }
        #endregion

        #region 接口实现

        /// <summary>
        /// Forwards to the inherited BillType, so reads and writes through IBillIndexAgreeOn use
        /// the same value as the class property.
        /// </summary>
        BillType IBillIndexAgreeOn.BillType { get => this.BillType; set => this.BillType = value; }
        /// <summary>
        /// Forwards to the inherited BillNumberID in the same way; SelfMadeProfitSaveValidator
        /// treats a value of 0 or below as a new bill.
        /// </summary>
        long IBillIndexAgreeOn.BillNumberID { get => this.BillNumberID; set => this.BillNumberID = value; }

        #endregion
        /// <summary>
        /// Satisfies IColumnLimitDto with a fixed default page id, which the client may overwrite.
        /// </summary>
        public string ColumnLimitPageID { get; set; } = "SelfMadeProfitBill";


    }
}
