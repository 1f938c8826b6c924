/*
 * Receives a subcontract quality-check bill from the client for saving; the base
 * BillSaveDtoProvider supplies the shared bill fields and the Details list of
 * SubcontractQCItemsBillDetail_SaveDto rows. SubcontractQCItemsDtoValidator checks the supplier,
 * handler, department and detail quantities. The app service then recomputes TotalQty from the
 * details, maps the DTO to the bill entity and saves it in one transaction.
 */
using Galbenia.Web.Extensions;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems.Dtos
{
    public class SubcontractQCItemsBill_SaveDto : BillSaveDtoProvider<SubcontractQCItemsBillDetail_SaveDto>, ISubcontractQCItemsBillAppService_Save_Dto_Functions
    {
        /// <summary>
        /// 供应商ID
        /// </summary>   
        public int SID { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 经手ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 经手名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 往来户ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 往来户名称
        /// </summary>
        public string DealBFullName { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 检验总数
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// Unlike TotalQty, this and the other three header quantities are not recomputed by the
        /// service's PrepareData, so they are saved as the client sent them.
        /// </summary>
        public decimal QualifiedQty { get; set; }

        public decimal QualifiedFloatQty { get; set; }

        public decimal FailQty { get; set; }

        public decimal FailFloatQty { get; set; }
        public int FromPID { get; set; }
        public bool IsBillRefer { get; set; }
        public int InOrOut { get; set; }

        //功能参数
        public int AnnexMenu { get; set; }
        public int isdelete { get; set; }

        /// <summary>
        /// Declared with new, so it hides rather than overrides the base member: only a caller
        /// holding this concrete type gets this list, while a call through a base-typed reference
        /// runs the base version.
        /// </summary>
        public new string GetDapperParameterSql()
        {
            return @"
            @BillNumberID,
            @BillType,
            @BillNumber,
            @BillCode,
            @EID,
            @DID,
            @DealBID,
            @SID,
            @TotalQty,
            @QualifiedQty,
            @QualifiedFloatQty,
            @FailQty,
            @FailFloatQty,
            @Comment,
            @BillDate,
            @Maker,
            @CreateDate";
        }
    }
}
