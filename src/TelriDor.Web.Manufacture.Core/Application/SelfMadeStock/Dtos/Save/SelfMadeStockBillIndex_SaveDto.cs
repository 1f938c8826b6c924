/*
 * Carries a self-made stock bill for saving: header fields plus a list of detail rows, with
 * user-defined header and detail data alongside. Property attributes reject missing branch,
 * handler, department and maker id/name pairs. They also tie the in-workshop and out-workshop ids
 * to the bill type, while the class-level attributes hand the whole object to
 * SelfMadeStockDtoValidator and a bill-definition validator. BillType and BillNumberID live in
 * BillInputDto and are also reached through IBillIndexAgreeOn, so both views share one value.
 */
using AutoMapper;


using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.Save
{
    /// <summary>
    /// The two validator attributes run whole-object checks on top of the per-property attributes
    /// below; SelfMadeStockDtoValidator reads the detail rows, so Details must be filled for a save
    /// to pass.
    /// </summary>
    [Serializable]
    [ValidatorAttribute(typeof(SelfMadeStockDtoValidator))]
    [ValidatorAttribute(typeof(TelriDor.Web.CommonModules.Validation.UserParam.BillDefineValidator))]
    public class SelfMadeStockBillIndex_SaveDto : BillInputDto, IBillIndexAgreeOn
    {
        /// <summary>
        /// These bill type codes are repeated as constants in SelfMadeStockDtoValidator; the
        /// attributes here and the validator's branching only agree while both pairs hold the same
        /// numbers.
        /// </summary>
        private const int StorageBillType = 712;
        private const int OutBillType = 711;

        public SelfMadeStockBillIndex_SaveDto()
        {
        }
        /// <summary>
        /// The explicit interface members forward to the inherited properties, so code working
        /// through IBillIndexAgreeOn reads and writes the same BillType and BillNumberID as code
        /// using the DTO directly.
        /// </summary>
        BillType IBillIndexAgreeOn.BillType { get => base.BillType; set => base.BillType = value; }
        long IBillIndexAgreeOn.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }

        

        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(400, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        public List<SelfMadeStockBillDetail_SaveDto> Details { get; set; }
        public TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// Each id below is checked with MinValueCompare against 0 and its name with Required; the
        /// validator later passes each id and name together to the matching branch, handler or
        /// department validator.
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }
        
        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }

        /// <summary>
        /// The requirement is keyed to BillType and the storage code 712; the validator likewise
        /// checks WInId only for that bill type.
        /// </summary>
        [CustomRequiredMinValueCompareAttribute(nameof(BillType), true, StorageBillType, ErrorMessage = "入库车间不能为空！")]
        public int WInId { get; set; }
        public string WInFullName { get; set; }
        [MinValueCompare(0, ErrorMessage = "经手人不能为空！")]
        public int EID { get; set; }
        [Required(ErrorMessage = "经手人不能为空！")]
		public string EFullName { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }
        public int Poster { get; set; }
        public string PosterName { get; set; }
        public DateTime? PostTime { get; set; }
        public int Reviser { get; set; }
        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }
        [Required(ErrorMessage = "部门不能为空！")]
        public string DFullName { get; set; }
        public decimal TotalQty { get; set; }
        /// <summary>
        /// Mirrors WInId: keyed to the out code 711, and the validator checks WOutID only for that
        /// bill type.
        /// </summary>
        [CustomRequiredMinValueCompareAttribute(nameof(BillType), true, OutBillType, ErrorMessage = "出库车间不能为空！")]
        public int WOutID { get; set; }
        public string WOutFullName { get; set; }
        public int IfAudit { get; set; }
        /// <summary>
        /// CreateDate and BillTime are stamped with the local time when the DTO is constructed, so
        /// a caller that does not set them saves the construction moment.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        public DateTime? LastUpdateTime { get; set; }
        public DateTime? AuditTime { get; set; }
        public string FileIDList { get; set; }
        public string ReviserName { get; set; }
        public bool IsBillRefer { get; set; }
        /// <summary>
        /// ImportType starts at -999 rather than 0 when the caller leaves it unset.
        /// </summary>
        public int ImportType { get; set; } = -999;
        public DateTime BillTime { get; set; } = DateTime.Now;
        public int OtherInOutType { get; set; }
        /// <summary>
        /// Draft is passed into the validator's batch-number and serial checks.
        /// </summary>
        public bool Draft { get; set; }
        public decimal TotalMoney { get; set; }
        public int PrePriceNum { get; set; }
        public int TenantId { get; set; }
        public int CurrentEID { get; set; }
    }

    /// <summary>
    /// 原料单据表体保存Dto
    /// </summary>
    public class SelfMadeStockBillDetail_SaveDto : IBillDetailsIDAgreeOn, IPtypeEntityAgreeOn_Int, IBillDetailsFloatQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// Unlike the header's BillType, this is a plain int.
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 存货id
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 分支机构id
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 车间id
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 车间名称
        /// </summary>
        public string WFullname { get; set; }
        /// <summary>
        /// 批次id
        /// </summary>
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 库存单位数量
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// UID is checked as the unit field and MUID as the munit field; the serial check is also
        /// told whether the two are equal.
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 库存单位id
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 换算率
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal? Price { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Total { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 辅助单位
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅助单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 辅助单位数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 辅助计量单位描述、默认用 分子:分母 的形式描述；如1吨 = 1000千克 那么辅助单位是吨
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// The validator reports every row as __RowIndex + 1, so a value of 0 shows as row 1 in
        /// error messages.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 物料id
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 物料编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string FullName { get; set; }
        //有效期
        public string ValidDate { get; set; }
        //生产日期
        public string ProduceDate { get; set; }
        //计价方式
        public int CostingMethod { get; set; }
        //批号
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 是否启用序列号
        /// </summary>
        public int IfSerial { get; set; }
        public int SerialLength { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
    }
}
