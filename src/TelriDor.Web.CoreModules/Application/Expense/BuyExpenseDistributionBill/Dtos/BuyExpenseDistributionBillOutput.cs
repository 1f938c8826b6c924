/*
 * Shapes a stored bill for the client after LoadBill: a header, the fee grid (detailsin) and the
 * share grid (detailsout). Each class is declared as a map target of its matching domain output
 * entity. Unlike the input DTOs, the ids, amounts and flags here are non-nullable. The rows also
 * carry extra display fields, such as names, source bill date and code, and item columns, that the
 * input rows do not have.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Expense.BuyExpenseDistributionBill.Dtos
{
    /// <summary>
    /// Filled by LoadBill from BuyExpenseDistributionBillOutputEntity. CID and Rate appear only on
    /// this output header, not on the input DTO.
    /// </summary>
    [CreateMapFrom(true, typeof(BuyExpenseDistributionBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class BuyExpenseDistributionBillOutput
    {
        public long BillNumberId { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int CID { get; set; }
        public decimal Rate { get; set; }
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
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime Posttime { get; set; }
        /// <summary>
        /// Returned as stored. When the bill was saved, it held the sum of the detailsout ShareFee
        /// values.
        /// </summary>
        public decimal TotalMoney { get; set; }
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

        /// <summary>
        /// 是否补单
        /// </summary>
        public bool IsAppended { get; set; }

        public DateTime BillTime { get; set; }

        /// <summary>
        /// Fee rows as loaded, under the same property name the input uses for its fee grid.
        /// </summary>
        public List<BuyExpenseDistributionBillFeeDetailOutput> detailsin { get; set; }

        public List<BuyExpenseDistributionBillBuyOrDerDetailOutput> detailsout { get; set; }
        
     
    }

    /// <summary>
    /// Fee row as shown to the client. It has the input row's fields plus the source bill's date
    /// and code, and the DealBID, EID, DID and AID ids, each paired with a name.
    /// </summary>
    [CreateMapFrom(true, typeof(BuyExpenseDistributionBillFeeDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class BuyExpenseDistributionBillFeeDetailOutput
    {
       
        public int __RowIndex { get; set; }
        public long BillNumberId { get; set; }

        public BillType BillType { get; set; }

        public long FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        public int ID { get; set; }

        public int RedWord { get; set; }

        public string Comment { get; set; }

        public int ShowOrder { get; set; }

        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public int  DealBID { get; set; }
        public string DealBName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public int AID { get; set; }

        public string AFullName { get; set; }

        /// <summary>
        /// Non-nullable here, whereas the input row's Total is nullable.
        /// </summary>
        public decimal Total { get; set; }

 
    }

    /// <summary>
    /// Share row as shown to the client. It has the input row's fields plus Qty, the source bill's
    /// date, code and BillTotal, and PID with UserCode, FullName, Unit and CostingMethod.
    /// </summary>
    [CreateMapFrom(true, typeof(BuyExpenseDistributionBillBuyOrDerDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class BuyExpenseDistributionBillBuyOrDerDetailOutput
    {

        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }

        public decimal Qty { get; set; }

        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }

        public int FromBillType { get; set; }

        public int ID { get; set; }

        /// <summary>
        /// The amount this row took from the fee, as stored when the bill was saved.
        /// </summary>
        public decimal ShareFee { get; set; }

        public string Remarks { get; set; }

        public int ShowOrder { get; set; }

        public bool Draft { get; set; }

        public int RedWord { get; set; }

        public bool IsIni { get; set; }


        public string BillDate { get; set; }
        public string BillCode { get; set; }
 
        public int PID { get; set; }

        public int CostingMethod { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string Unit { get; set; }

        public decimal BillTotal { get; set; }

       
    }


}
