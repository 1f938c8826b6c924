/*
 * Describes a loaded voucher bill returned by LoadBill, mapped from
 * AccountCredenceBillOutputEntity, with detail rows mapped from
 * AccountCredenceBillOutputEntityDetail. Unlike the input DTO, most header IDs, rate and totals
 * are non-nullable here, and user-defined header and detail fields are bound after mapping.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain;
using TelriDor.Web.Models.Bill;
using System.Collections.Generic;
using System;
using TelriDor.Web.BillPublicService.UserDefine.Dto;

namespace TelriDor.Web.CoreModules.Application.Expense.AccountCredenceBill.Dtos
{
    [CreateMapFrom(typeof(AccountCredenceBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class AccountCredenceBillOutput : BillBase_IndexModel
    {
        /// <summary>
        /// LoadBill passes EID and DID into the header user-defined lookup.
        /// </summary>
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int SID { get; set; }
        public int CID { get; set; }
        public decimal Rate { get; set; }
        public int Poster { get; set; }
        public int WithFile { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime Posttime { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public int Period { get; set; }
        public string RedReason { get; set; }
        public bool Draft { get; set; }
        public int IfAudit { get; set; }
        public int RedWord { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        public int BillIsAuto { get; set; }
        public string Cfullname { get; set; }
        public string CUserCode { get; set; }
        public string AuditorName { get; set; }
        public int CheckIndex { get; set; }
        /// <summary>
        /// LoadBill reads Count on this list, so mapping must leave it non-null; each row then gets
        /// its user-defined detail values bound.
        /// </summary>
        public List<AccountCredenceBillOutputDetail> Details { set; get; }



        /// <summary>
        /// Starts at -999 unless set, as in the input DTO.
        /// </summary>
        public int ImportType { get; set; } = -999;
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
    }
    /// <summary>
    /// Detail row of a loaded bill; LoadBill binds user-defined detail values onto each instance.
    /// </summary>
    [CreateMapFrom(typeof(AccountCredenceBillOutputEntityDetail))]
    [EntityClass(LowerCaseKey = true)]
    public class AccountCredenceBillOutputDetail : BillBase_DetailsModel
    {
        public string Fullname { get; set; }
        public int AID { get; set; }
        public string CUserCode { get; set; }
        public string CFullName { get; set; }
        public int BID { get; set; }
        public decimal? J_Total { get; set; }
        public decimal? D_Total { get; set; }
        public string Remarks { get; set; }
        public int TeamNo { get; set; }
        public int SID { get; set; }
        public decimal? NJ_Total { get; set; }
        public decimal? ND_Total { get; set; }
        public int CID { get; set; }
        public decimal Rate { get; set; }
        public int RedWord { get; set; }
        public bool Draft { get; set; }
    }
}
