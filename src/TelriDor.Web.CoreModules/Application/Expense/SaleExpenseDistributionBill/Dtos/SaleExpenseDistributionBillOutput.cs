/*
 * Returned by SaleExpenseDistributionBillAppService.LoadBill after the mapper copies
 * SaleExpenseDistributionBillOutputEntity into it. The header mirrors
 * SaleExpenseDistributionBillInput but uses non-nullable ids, flags and amounts. Its two row lists
 * use the output row types rather than the input ones.
 */
using Galbenia.Web.Ajax;
using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Expense.SaleExpenseDistributionBill.Dtos
{
    /// <summary>
    ///接口返回的销售运费分摊单对象
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(true, typeof(SaleExpenseDistributionBillOutputEntity))]
    public class SaleExpenseDistributionBillOutput
    {
        #region order header
        #region ID
        /// <summary>
        /// Non-nullable long here; the input header declares the same field as long?.
        /// </summary>
        public long BillNumberId { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }

        public BillType BillType { get; set; }
        /// <summary>
        /// The ids below are plain int where the input declares int?, so code comparing input and
        /// output must allow for that difference.
        /// </summary>
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int Maker { get; set; }
        public string makername { get; set; }
        public int Reviser { get; set; }
        public int Poster { get; set; }

        public string ReviserName { get; set; }
        public string PosterName { get; set; }
        #endregion
        #region LT
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime Posttime { get; set; }
        #endregion
        #region money
        /// <summary>
        /// Holds the amount as mapped from the entity; on the input side the service recomputes
        /// TotalMoney as the sum of the lower rows' ShareFee before saving.
        /// </summary>
        public decimal TotalMoney { get; set; }
        #endregion
        public int Period { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string RedReason { get; set; }
        public bool Draft { get; set; }

        public int IfAudit { get; set; }
        public int RedWord { get; set; }
        public int ShareMode { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        public bool IsRevisedAfterChecked { get; set; }
        public bool IsAppended { get; set; }
        public DateTime BillTime { get; set; }
        #endregion

        #region 表体

        /// <summary>
        /// detailsin holds the upper-grid fee rows and detailsout the lower-grid rows, the same
        /// split the input uses.
        /// </summary>
        public List<SaleExpenseDistributionBillFeeDetailOutput> detailsin { get; set; }
        public List<SaleExpenseDistributionBillBuyOrDerDetailOutput> detailsout { get; set; }
        #endregion

        #region 单据定义
        /// <summary>
        /// Dto types here, while the input carries the entity types for the same bill-definition
        /// data.
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        #endregion
    }
}
