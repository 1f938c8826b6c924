/*
 * Carries a quality-check reject bill from the client for saving: header fields plus a list of
 * detail rows. Data annotations cover required header fields, and the two Validator attributes
 * attach further checks. BuyQCRejectBillValidator reads BillNumberID, BillType and IfAudit, which
 * come from the BillInputDto base class. Detail rows are mapped onto BuyQCRejectBillDetailEntity.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCRejectBill.Domain;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill.Dtos
{
    [Validator(typeof(BuyQCRejectBillValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class BuyQCRejectBillInput : BillInputDto
    {
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        [Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }

        /// <summary>
        /// SID is nullable, so Required rejects a request that omits it; the non-nullable ints
        /// below cannot be null and default to 0 instead.
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        public string SFullName { get; set; }

        /// <summary>
        /// On a non-nullable int, Required always passes, so a missing DealBID arrives as 0 and
        /// only the validators can reject it; the same holds for EID and DID.
        /// </summary>
        [Required(ErrorMessage ="往来单位不能为空！")]
        public int DealBID { get; set; }

        public string DealBName { get; set; }

        [Required(ErrorMessage = "经手人不能为空！")]
        public int EID { get; set; }

        public string EFullName { get; set; }


        [Required(ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }

        public string DFullName { get; set; }

        public decimal? TotalQty { get; set; }

        /// <summary>
        /// The validator treats IfAudit 6 on an existing bill (BillNumberID &gt; 0) as a bill
        /// awaiting review whose department may not change.
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// Stays -999 when the request does not set it.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public string MakerName { get; set; }
        

        public int Reviser { get; set; }

        public string ReviserName { get; set; }

        public DateTime? LastUpdateTime { get; set; }

        public string Comment { get; set; }

        public string Explain { get; set; }

        public DateTime? CheckTime { get; set; }

        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        public int Maker { get; set; }

        public bool Draft { get; set; }

        public string FileIDList { get; set; }
        public long FromBillNumberID { get; set; }

        public long FromBillType { get; set; }

        /// <summary>
        /// Starts as an empty list, so ValidateDetail's Count check has a list to read when the
        /// request omits Details.
        /// </summary>
        public List<BuyQCRejectBillInputDetail> Details { get; set; } = new List<BuyQCRejectBillInputDetail>();

        /// <summary>
        /// Defaults to the local time at which the object is constructed.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

    }
   

    /// <summary>
    /// The mapping attribute lets these rows be mapped onto BuyQCRejectBillDetailEntity.
    /// </summary>
    [CreateMapTo(typeof(BuyQCRejectBillDetailEntity))]
    public class BuyQCRejectBillInputDetail
    {
        //仅Grid用
        public int __RowIndex { get; set; }
      
        public long BillNumberId { get; set; }
     
        public BillType BillType { get; set; }

        public int? ID { get; set; }

        public decimal Qty { get; set; }

        public string Remarks { get; set; } = "";

        /// <summary>
        /// 商品ID
        /// </summary>

        public int PID { get; set; }

        public string FullName { get; set; }

        public string UserCode { get; set; }

        public decimal FloatQty { get; set; }
     
        public long FromBillNumberID { get; set; }
     
        public int FromBillID { get; set; }
     
        public int FromBillType { get; set; }

        /// <summary>
        /// For a new bill, the validator looks up each row's FromFailBillID among existing reject
        /// bills and refuses rows already used.
        /// </summary>
        public int FromFailBillID { get; set; }

        //仅Grid用
        public int ShowOrder { get; set; }
    }
}
