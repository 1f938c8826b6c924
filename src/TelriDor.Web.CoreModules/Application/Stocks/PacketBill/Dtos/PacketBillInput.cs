/*
 * Carries a packet bill's header as it is submitted. It holds dates, code, warehouses, staff and
 * organisation IDs, totals, fee data and user-defined data. It also holds two
 * PacketBillInputDetail lists, one for goods going out and one for goods coming in.
 * DataAnnotations attributes reject missing required header fields, and three validator types are
 * attached as well. CreateMapTo names PacketBillEntity as the target of the mapping.
 */
using Galbenia;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using TelriDor;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using SqlSugar;
using TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Application.Stocks.PacketBill.Dtos.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.BillPublicService.FeeAccount;
namespace TelriDor.Web.CoreModules.Application.Stocks.PacketBill.Dtos
{
    [CreateMapTo(new Type[] { typeof(PacketBillEntity) })]
    [Validator(typeof(PacketBillHeaderValidator))]
    [Validator(typeof(PacketBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class PacketBillInput : BillInputDto, IBillIndexAgreeOn,IModel
    {
        // Required on a string fails for null, empty or whitespace-only text by default, so an
        // empty date is rejected.
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        // A code longer than 200 characters fails with the length message, and a missing one fails
        // Required.
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        public int Maker { get; set; }

        public string MakerName { get; set; }

        public bool Draft { get; set; }

        public int Reviser { get; set; }

        public string ReviserName { get; set; }

        public DateTime CreateDate { get; set; }

        // Nullable so that Required can detect an absent warehouse; a plain int would default to 0
        // and always pass.
        [Required(ErrorMessage = "入库仓库不能为空！")]
        public int? KInID { get; set; }

        public string KInFullname { get; set; }

        // This is the same pattern as KInID, and the outgoing warehouse is required on its own.
        [Required(ErrorMessage = "出库仓库不能为空！")]
        public int? KOutID { get; set; }

        public string KOutFullname { get; set; }

        // Both detail lists start empty rather than null, so iterating them works when a request
        // omits one.
        public List<PacketBillInputDetail> DetailsOut { get; set; } = new List<PacketBillInputDetail>();
        public List<PacketBillInputDetail> DetailsIn { get; set; } = new List<PacketBillInputDetail>();


        // EID, DID and SID use the same nullable-plus-Required pattern, so each must be supplied.
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }

        public string EFullname { get; set; }

        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }

        public string DFullName { get; set; }

        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        public string SFullName { get; set; }

        public int Poster { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime PostTime { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal TotalQty { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string RedReason { get; set; }

        public int IfAudit { get; set; }

        // Starts at -999 instead of 0, so an import type that was never set can be told apart from
        // one set to 0.
        public int ImportType { get; set; } = -999;
        public int RedWord { get; set; }
        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        public int ModifyAuditBill { get; set; }
        public int PrePriceNum { get; set; }

        // These user-defined and fee collections have no initializer, unlike the detail lists, and
        // are null when not supplied.
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        public List<UserDefineFeeAccountDto> UserDefineFeeAccount { get; set; }

        public int PacketDiff { get; set; }
        public bool SkipVirtualStock { get; set; }

        public int ATID { get; set; }

        public int Period { get; set; }

        public string FileIDList { get; set; }

        // Nullable, so an absent fee total stays distinct from zero.
        public decimal? TotalFee { get; set; }
        public decimal? FeeTotalInMoney { get; set; }
        public List<FeeAccountEntity> FeeAccount { get; set; }
        public List<FeeDetailEntity> FeeDetails { get; set; }
    }
}
