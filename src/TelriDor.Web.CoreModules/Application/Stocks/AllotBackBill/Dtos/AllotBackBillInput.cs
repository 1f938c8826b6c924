/*
 * Holds the header sent to Save and Pass for an allot-return bill. The Validator attribute ties it
 * to AllotBackBillHeaderValidator, and the Required attributes reject a null EID or DID with the
 * given messages. AutoMapper copies it to AllotBackBillEntity by matching property names, so a
 * property renamed here but not on the entity is no longer copied.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBackBill.Dtos.Validation;
using TelriDor.Web.Models.Serial;
using TelriDor.Web.Models.Bill.AllotModules;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotBackBill.Dtos
{
    [Validator(typeof(AllotBackBillHeaderValidator))]
    public class AllotBackBillInput : BillEntityDto
    {
        #region 整单

        public long BillNumberId { get; set; }

        public string BillDate { get; set; }


        public string BillCode { get; set; }

        public BillType BillType { get; set; }
        /// <summary>
        /// EID is nullable so that a missing value reaches the Required check as null instead of
        /// silently becoming 0.
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }

        /// <summary>
        /// The header validator checks this name together with EID, and AutoCreateComment puts it
        /// into the generated comment.
        /// </summary>
        public string EFullName { get; set; }

        public int? KInID { get; set; }

        public string KInFullName { get; set; }

        public int? KOutID { get; set; }

        public string KOutFullName { get; set; }
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }

        public string DFullName { get; set; }

        public int? SID { get; set; }

        public string SFullName { get; set; }

        public int? Maker { get; set; }

        public string MakerName { get; set; }

        public int? Reviser { get; set; }

        public string ReviserName { get; set; }

        public decimal? TotalQty { get; set; }

        public decimal? TotalMoney { get; set; }

        public string Explain { get; set; }

        /// <summary>
        /// PrepareData replaces this value before mapping, so a caller-supplied null arrives at the
        /// entity as generated text or as an empty string.
        /// </summary>
        public string Comment { get; set; }

        public bool Draft { get; set; }

        public string FileIDList { get; set; }

        public int Period { get; set; }
        public int ATID { get; set; }

        #endregion

        #region 明细

        /// <summary>
        /// Each element is mapped to AllotBackBillDetail by the detail map declared in Save and
        /// Pass.
        /// </summary>
        public List<AllotBackBillInputDetail> Details { get; set; }

        #endregion
    }
}
