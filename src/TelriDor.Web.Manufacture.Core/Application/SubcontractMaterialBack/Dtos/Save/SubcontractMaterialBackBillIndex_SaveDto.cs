/*
 * Carries a subcontract material-back bill submitted for saving: header fields, product and
 * material rows, user-defined header and row data, and attached file ids. Validation is declared
 * rather than coded. Property attributes check presence, length and minimum values. Two
 * class-level Validator attributes name further validators that run on the whole object. BillCode,
 * BillDate, Maker and the other audit fields are public properties here and meet IBillIndexAgreeOn
 * directly. BillType and BillNumberID exist only on BillInputDto, so explicit members forward them
 * to the base.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.Save
{
    /// <summary>
    /// Marked serializable, and bound to SubcontractMaterialBackBillDtoValidator and
    /// BillDefineValidator for whole-object checks on top of the property attributes.
    /// </summary>
    [Serializable]
    [TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions.Validator(typeof(SubcontractMaterialBackBillDtoValidator))]
    [TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions.Validator(typeof(TelriDor.Web.CommonModules.Validation.UserParam.BillDefineValidator))]
    public class SubcontractMaterialBackBillIndex_SaveDto : BillInputDto, IBillIndexAgreeOn
    {
        /// <summary>
        /// Must be present and at most 400 characters; both failures report their own message.
        /// </summary>
        [Required(ErrorMessage="单据编号不能为空！")]
        [StringLength(400,ErrorMessage="单据编号超过长度限制！")]
        public string BillCode { get; set; }
       
        /// <summary>
        /// Kept as a string; the attribute checks presence only, not the date format.
        /// </summary>
        [Required(ErrorMessage="单据日期不能为空！")]
        public string BillDate { get; set; }
           
        /// <summary>
        /// Set to the server's local time when the object is built, and overwritten if the incoming
        /// payload supplies a value.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now; 
        
        /// 草稿
        public bool Draft { get; set; }
        /// <summary>
        /// 分支机构
        /// </summary>
        [MinValueCompare(0, ErrorMessage="分支机构不能为空！")]
        public int SID { get; set; }
        /// <summary>
        /// Both halves are checked: the id by MinValueCompare against 0, the name for presence, and
        /// each reports the same message.
        /// </summary>
        [Required(ErrorMessage="分支机构不能为空！")]
        public string SFullName { get; set; }
        
        /// <summary>
        /// 委外加工单位
        /// </summary>
        [MinValueCompare(0, ErrorMessage="委外加工单位不能为空！")]
        public int DealBID { get; set; }
        /// <summary>
        /// Name half of the DealBID check; both attributes must pass.
        /// </summary>
        [Required(ErrorMessage="委外加工单位不能为空！")]
        public string DealBName { get; set; }
        
        /// <summary>
        /// 经手人
        /// </summary>
        [MinValueCompare(0, ErrorMessage="经手人不能为空！")]
        public int EID { get; set; }
        /// <summary>
        /// Name half of the EID check.
        /// </summary>
        [Required(ErrorMessage="经手人不能为空！")]
        public string EFullName { get; set; }
        
        /// <summary>
        /// 部门
        /// </summary>
        [MinValueCompare(0, ErrorMessage="部门不能为空！")]
        public int DID { get; set; }
        /// <summary>
        /// Carries the department message although it sits on KInID; DID above is the field checked
        /// by MinValueCompare.
        /// </summary>
        [Required(ErrorMessage="部门不能为空！")]
        public int KInID { get; set; }
        public string KInFullName { get; set; }
        /// <summary>
        /// Has no attribute, unlike the other name fields, so an empty department name passes
        /// attribute validation.
        /// </summary>
        public string DFullName { get; set; }
       
        /// <summary>
        /// 制单人
        /// </summary>
        [MinValueCompare(0, ErrorMessage="制单人不能为空！")]
        public int Maker { get; set; }
        /// <summary>
        /// The maker must have both an id meeting MinValueCompare(0) and a name.
        /// </summary>
        [Required(ErrorMessage="制单人不能为空！")]
        public string MakerName { get; set; }
        
        /// <summary>
        /// 审核人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// Reviser id and name carry no checks, so a bill can be saved before anyone reviews it.
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// Defaults to -999 like the load model, so an unassigned value differs from 0.
        /// </summary>
        public int ImportType { get; set; } = -999;  
        /// <summary>
        /// Like CreateDate, stamped at construction unless the payload supplies a value.
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;   
        
        /// <summary>
        /// 其它收发类型
        /// </summary>
        public int? OtherInOutType { get; set; }
        
        /// <summary>
        /// 序时摘要
        /// </summary>
        public string Explain { get; set; }
        
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        
        /// <summary>
        /// 金额合计
        /// </summary>
        public decimal TotalQty { get; set; }
        
        /// <summary>
        /// 审批级次
        /// </summary>
        public int IfAudit { get; set; }
        
        /// <summary>
        /// 最后修改日期
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        
        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime? CheckTime { get; set; }
        
        /// <summary>
        /// 记账日期
        /// </summary>
        public DateTime? Posttime { get; set; }
        
        /// <summary>
        /// 取原材料
        /// </summary>
        public int IfGetLastMatr { get; set; }
        
        /// <summary>
        /// 记账人
        /// </summary>
        public int Poster { get; set; }
        
        /// <summary>
        /// 核算金额合计
        /// </summary>
        public decimal TotalMoney { get; set; }
        
        /// <summary>
        /// 核算金额小计
        /// </summary>
        public decimal NTotalMoney { get; set; }
        
        /// <summary>
        /// 会计期间
        /// </summary>
        public int Period { get; set; }
        
        /// <summary>
        /// 红字否
        /// </summary>
        public int RedWord { get; set; }
        
        /// <summary>
        /// Nullable here, while the load model uses a plain int.
        /// </summary>
        public int? BID { get; set; }
        /// <summary>
        /// Product rows; null unless the payload includes them.
        /// </summary>
        public List<SubcontractMaterialBackBill_Product_SaveDto> Products { get; set; }
        public List<SubcontractMaterialBackBill_Material_SaveDto> Details { get; set; }
        /// <summary>
        /// User-defined header fields; this class applies no validation to them.
        /// </summary>
        public TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto> UserDefineDetail { get; set; }
        
        /// <summary>
        /// File ids arrive as one string; this class does not split or check them.
        /// </summary>
        public string FileIDList { get; set; }

        #region IBillIndexAgreeOn
        /// <summary>
        /// Explicit because BillType lives on BillInputDto; reads and writes go to that base
        /// member.
        /// </summary>
        BillType IBillIndexAgreeOn.BillType
        {
            get { return base.BillType; }
            set { base.BillType = value; }
        }
        /// <summary>
        /// Same forwarding for BillNumberID.
        /// </summary>
        long IBillIndexAgreeOn.BillNumberID
        {
            get { return base.BillNumberID; }
            set { base.BillNumberID = value; }
        }
        #endregion
    }
}
