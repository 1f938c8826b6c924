/*
 * Holds the header of a subcontract stock bill on save, together with its detail rows and the
 * header and row user-defined fields. Data annotations reject a missing bill code, date, branch,
 * processing unit, handler, maker or department. The two Validator attributes attach
 * SubcontractStockDtoValidator for the business checks, and BillDefineValidator as well.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractStock.Dtos.Save
{
    [Validator(typeof(SubcontractStockDtoValidator))]
    [Validator(typeof(BillDefineValidator))]
    [Serializable]
    public class SubcontractStockBillIndex_SaveDto : BillInputDto, IBillIndexAgreeOn
    {
        //基本信息
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(400, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// Both CreateDate and BillTime take the local clock at the moment the object is
        /// constructed, unless the caller or deserializer sets them.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Defaults to -999 when no import type is supplied.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public DateTime BillTime { get; set; } = DateTime.Now;
        //详细数据
        public List<SubcontractStockBillDetail_SaveDto> Details { get; set; }//详细
        //自定义头表
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        //自定义体表
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// Each ID below is paired with its name: the ID is compared against a minimum of 0 and the
        /// name is required, both with the same message.
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }
        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }

        [MinValueCompare(0, ErrorMessage = "委外加工单位不能为空！")]
        public int DealBID { get; set; }
        [Required(ErrorMessage = "委外加工单位不能为空！")]
        public string DealBName { get; set; }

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
        /// Whether the outbound workshop is required is tied to BillType and the value 711 through
        /// the custom attribute.
        /// </summary>
        [CustomRequiredMinValueCompareAttribute("BillType", true, 711, ErrorMessage = "出库车间不能为空！")]
        public int WOutID { get; set; }
        public string WOutFullName { get; set; }

        public int IfAudit { get; set; }

        public DateTime? LastUpdateTime { get; set; }

        public DateTime? AuditTime { get; set; }

        public string FileIDList { get; set; }

        public string ReviserName { get; set; }

        public bool IsBillRefer { get; set; }
        /// <summary>
        /// The validator checks this against BillType through CheckBusinessType.
        /// </summary>
        public int OtherInOutType { get; set; }

        /// <summary>
        /// Passed to the goods number and serial checks in the validator.
        /// </summary>
        public bool Draft { get; set; }

        public decimal TotalMoney { get; set; }
        public int PrePriceNum { get; set; }
        public int TenantId { get; set; }
        public int CurrentEID { get; set; }
    }
}
