/*
 * Defines the header of a money change bill as posted by the client, together with its detail rows
 * and user-defined fields. The Required and StringLength attributes check single fields. The three
 * Validator attributes add checks across several fields: the header validator confirms the branch,
 * handler and department, the detail validator, and a shared bill-definition validator.
 * MoneyChangeBillAppService reads IsValid before it does anything else, then maps the whole
 * object, nested lists included, onto MoneyChangeBillEntity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Galbenia.AutoMappers;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.Models;

using ValidatorAttribute = TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions.ValidatorAttribute;

using TelriDor.Web.CommonModules.Validation.UserParam;

using TelriDor.Web.CoreModules.Application.Expense.MoneyChangeBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Expense.MoneyChangeBill.Domain;

using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.CoreModules.Application.Expense.MoneyChangeBill.Dtos
{
    /// <summary>
    /// The header and detail validators named here are the classes in the Validation folder;
    /// BillDefineValidator is a shared validator from the user-parameter validation namespace.
    /// </summary>
    [CreateMapTo(typeof(MoneyChangeBillEntity))]
    [Validator(typeof(MoneyChangeBillHeaderValidator))]
    [Validator(typeof(MoneyChangeBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class MoneyChangeBillInput : BillEntityDto
    {
        public long BillNumberID { get; set; } 

        /// <summary>
        /// BillDate is taken as a string, so Required only rejects a missing or empty value and
        /// does not check the date format.
        /// </summary>
        [Required(ErrorMessage ="单据日期不能为空！")]
        public string BillDate { get; set; }

        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200,ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        public BillType BillType { get; set; } 

        public bool IfMulAccount { get; set; } 

        public decimal TotalInMoney { get; set; }

        public decimal? NTotalInMoney { get; set; }

        /// <summary>
        /// EID, DID and SID are nullable so that Required can reject a missing value; a
        /// non-nullable int would default to 0 and always pass.
        /// </summary>
        [Required(ErrorMessage ="经手人不能为空！")]
        public int? EID { get; set; }
        public string EFullName { get; set; }

        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }
        public string DFullName { get; set; }

        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        public int? AID { get; set; }
        public string AFullName { get; set; }

        public string SFullName { get; set; }

        public int? CID { get; set; }
        public string CName { get; set; }

        /// <summary>
        /// Rate is nullable for the same reason, so Required catches a request that leaves out the
        /// exchange rate.
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; } 

        public int? Maker { get; set; }
        /// <summary>
        /// makername is the name sent by the client; if it is not empty, the app service replaces
        /// both Maker and makername with the values that FetchCheckeId returns for it.
        /// </summary>
        public string makername { get; set; }

        public int? Reviser { get; set; }

        public int? Poster { get; set; }

        public System.DateTime CreateDate { get; set; }

        public System.DateTime LastUpdateTime { get; set; }

        public System.DateTime CheckTime { get; set; }

        public System.DateTime PostTime { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal NTotalMoney { get; set; }

        public int? Period { get; set; }

        /// <summary>
        /// Comment may be left empty, and the app service then fills it from AFullName,
        /// NTotalInMoney and EFullName when automatic resumes are enabled.
        /// </summary>
        public string Comment { get; set; }

        public string Explain { get; set; }

        public string RedReason { get; set; }

        public int? Draft { get; set; }

        public int? IfAudit { get; set; }

        public int? RedWord { get; set; } 

        public int? ATID { get; set; }

        public int? ARAPACID { get; set; }

        public int? WriteOff { get; set; }

        public System.DateTime WriteOffDate { get; set; }

        /// <summary>
        /// MultAType holds account-type detail entities directly, not DTOs, and is mapped with the
        /// rest of the header.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        public int ModifyAuditBill { get; set; } 

        /// <summary>
        /// ImportType defaults to -999 rather than null, so a request that omits it is told apart
        /// from one that sends null.
        /// </summary>
        public int? ImportType { get; set; } = -999;      

        /// <summary>
        /// Details is mapped as a nested list; the app service registers a map for
        /// MoneyChangeBillDetailInput next to the header map so that each row converts.
        /// </summary>
        public List<MoneyChangeBillDetailInput> Details { get; set; }

        #region 用户自定义项

        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        #endregion
    }
}
