/*
 * Defines the header payload for saving or posting a stock check bill: header fields, its detail
 * rows and the user-defined header and detail data. StockCheckBillAppService edits it in
 * PrepareData and then maps it onto StockCheckBillEntity.
 */
using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain;

using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos
{
    /// <summary>
    /// Besides the data annotations on the properties below, header, detail and bill-define
    /// validators are attached to the whole type.
    /// </summary>
    [CreateMapTo(typeof(StockCheckBillEntity))]
    [Validator(typeof(StockCheckBillHeaderValidator))]
    [Validator(typeof(StockCheckBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class StockCheckBillInput : BillEntityDto
    {
        public long BillNumberId { get; set; }
        public BillType BillType { get; set; }
        public bool Draft { get; set; }

        /// <summary>
        /// Required also rejects an empty string here, because empty strings are not allowed by
        /// default.
        /// </summary>
        [Required(ErrorMessage ="单据日期不能为空！")]
        public string BillDate { get; set; }

        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// Overwritten by the app service's maker lookup whenever MakerName is not empty.
        /// </summary>
        public int? Maker { get; set; }
        public string MakerName { get; set; }
        public int? Reviser { get; set; }
        public int? IfAudit { get; set; }

        [Required(ErrorMessage = "单据编号不能为空！"), StringLength(200,ErrorMessage ="单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// KID, like EID below, is nullable so that Required can catch a missing value; a plain int
        /// always holds a number and would always pass.
        /// </summary>
        [Required(ErrorMessage = "盘点仓库不能为空！")]
        public int? KID { get; set; }
        public string KFullName { get; set; }

        public int? SID { get; set; }
        public string SFullName { get; set; }

        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        public string EFullName { get; set; }

        public string Comment { get; set; }
        public bool IfRepair { get; set; }
        public bool IfSerialCheck { get; set; }
        public bool IfCargo { get; set; }

        public DateTime StockQtyEndDate { get; set; }
        public bool IfRefreshStockSerial { get; set; }
        public DateTime BillTime { get; set; }

        /// <summary>
        /// Must hold at least one row, because the first row's FullName feeds the generated
        /// summary. An empty list makes saving or posting end in an exception result.
        /// </summary>
        public List<StockCheckBillInputDetai> Details { get; set; }

        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

    }
}
