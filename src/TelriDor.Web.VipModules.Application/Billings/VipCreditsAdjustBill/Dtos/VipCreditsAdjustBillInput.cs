/*
 * Carries a member credits adjustment bill from the client toward saving. The Validator attribute
 * attaches VipCreditsAdjustBillValidator, and CreateMapTo lets VipCreditsAdjustBillAppService.Save
 * map it onto VipCreditsAdjustBillEntity before handing it to the domain service.
 */
using System.ComponentModel.DataAnnotations;
using Galbenia.AutoMappers;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.VipModules.Core.Billings.VipCreditsAdjustBill.Domain;
using TelriDor.Web.VipModules.Application.Billings.VipCreditsAdjustBill.Dtos.Validation;


namespace TelriDor.Web.VipModules.Application.Billings.VipCreditsAdjustBill.Dtos
{
    /// <summary>
    /// 会员积分调整单
    /// </summary>
    [Validator(typeof(VipCreditsAdjustBillValidator))]
    [CreateMapTo(typeof(VipCreditsAdjustBillEntity))]
    public class VipCreditsAdjustBillInput : BillEntityDto
    {
        public string BillCode { get; set; }
        public string BillDate { get; set; }
        public int? Eid { get; set; }
        public string EFullName { get; set; }

        /// <summary>
        /// Increase and Reduction can be null, but Total is a plain decimal, so a Total the client
        /// leaves out holds 0.
        /// </summary>
        public decimal? Increase { get; set; }
        public decimal? Reduction { get; set; }
        public decimal Total { get; set; }
        public string Reason { get; set; }

        public int IsSend { get; set; }
        public int Ntype { get; set; }  //单据类型

        public int VipId { get; set; }
        public string CardNo { get; set; }
        public string TCardNo { get; set; }
        
        /// <summary>
        /// Holds -999 unless a value is assigned; an explicit null still replaces it.
        /// </summary>
        public int? ImportType { get; set; } = -999;
        /// <summary>
        /// The initializer reads SessionManager.EID when the object is constructed, so each
        /// instance starts with the current session's value unless Maker is assigned afterwards.
        /// </summary>
        public int Maker { get; set; } = SessionManager.EID;

    }

    public class VipCreditsAdjustBillOutput
    {
      

    }
}
