/*
 * A serializable record for one fee account on a bill. It holds the bill keys, the fee amounts,
 * the A and B party ids and names, money totals, and a list of FeeMulAccountDetailEntity rows. It
 * also carries a fixed block of custom BillDIY_Ud fields. It implements IDto, IModel and IEntity
 * and has no logic of its own; every member is a plain auto-property.
 */
using Galbenia.Web.Ajax;

using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.FeeAccount
{
    [Serializable, EntityClass(LowerCaseKey = true)]
    public class FeeAccountEntity : IDto, IModel, IEntity
    {
        // Properties
        public int FeeAccountID { get; set; }

        public long BillNumberID { get; set; }

        /// <summary>
        /// Typed as the BillType type here, while FeeDetailEntity stores its BillType as a plain
        /// int, so code copying between the two must convert.
        /// </summary>
        public BillType BillType { get; set; }

        public int FeeAID { get; set; }

        public decimal TotalFee { get; set; }

        public decimal NTotalFee { get; set; }

        public int FeeBID { get; set; }

        public string BFullName { get; set; }

        public string BTypeID { get; set; }

        public int FeePayAID { get; set; }

        public string AFullName { get; set; }

        public decimal TotalInMoney { get; set; }

        public decimal NTotalInMoney { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Starts as an empty list, so a freshly built account never has null details and callers
        /// can Add at once. A setter call can still replace it with null.
        /// </summary>
        public List<FeeMulAccountDetailEntity> FeeMulAccountDetails { get; set; } = new List<FeeMulAccountDetailEntity>();

        public string FullName { get; set; }

        public long MoneyBillNumberID { get; set; }

        public long MoneyBillID { get; set; }

        public string BillDIY_Ud1 { get; set; }

        public string BillDIY_Ud2 { get; set; }

        public string BillDIY_Ud3 { get; set; }

        public string BillDIY_Ud4 { get; set; }

        public string BillDIY_Ud5 { get; set; }

        public string BillDIY_Ud6 { get; set; }

        public string BillDIY_Ud7 { get; set; }

        public string BillDIY_Ud8 { get; set; }

        public string BillDIY_Ud9 { get; set; }

        public string BillDIY_Ud10 { get; set; }

        public string BillDIY_Ud11 { get; set; }

        public string BillDIY_Ud12 { get; set; }

        public string BillDIY_Ud13 { get; set; }

        public string BillDIY_Ud14 { get; set; }

        public string BillDIY_Ud15 { get; set; }

        /// <summary>
        /// BillDIY_Ud16 through Ud25 are nullable decimals, so an unset value reads as null rather
        /// than 0.
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }

        public decimal? BillDIY_Ud17 { get; set; }

        public decimal? BillDIY_Ud18 { get; set; }

        public decimal? BillDIY_Ud19 { get; set; }

        public decimal? BillDIY_Ud20 { get; set; }

        public decimal? BillDIY_Ud21 { get; set; }

        public decimal? BillDIY_Ud22 { get; set; }

        public decimal? BillDIY_Ud23 { get; set; }

        public decimal? BillDIY_Ud24 { get; set; }

        public decimal? BillDIY_Ud25 { get; set; }

        /// <summary>
        /// BillDIY_Ud26 through Ud31 are nullable ints. Each has a string partner with the same
        /// suffix in the BillDIYFullname_Ud26 to Ud31 properties below.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }

        public int? BillDIY_Ud27 { get; set; }

        public int? BillDIY_Ud28 { get; set; }

        public int? BillDIY_Ud29 { get; set; }

        public int? BillDIY_Ud30 { get; set; }

        public int? BillDIY_Ud31 { get; set; }

        /// <summary>
        /// Ud32 goes back to string; only Ud1–15 and Ud32 are strings in this block.
        /// </summary>
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// One full-name string for each nullable int field Ud26 to Ud31, matched by suffix, e.g.
        /// BillDIYFullname_Ud28 goes with BillDIY_Ud28.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }

        public string BillDIYFullname_Ud27 { get; set; }

        public string BillDIYFullname_Ud28 { get; set; }

        public string BillDIYFullname_Ud29 { get; set; }

        public string BillDIYFullname_Ud30 { get; set; }

        public string BillDIYFullname_Ud31 { get; set; }

    }
}
