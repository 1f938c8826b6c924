/*
 * Output model holding one bill's user-defined header values, identified by BillNumberID and
 * BillType. The numbered slots are typed by range: 1 to 15 and 32 are strings, 16 to 25 are
 * nullable decimals, and 26 to 31 are nullable ints, each paired with a Fullname string. Slots 33
 * to 50 are display strings.
 */
using AutoMapper.Configuration.Annotations;
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.UserDefine;

namespace TelriDor.Web.CoreModules.Application.Application.Arap.InvoiceBill
{
    /// <summary>
    /// Keys are serialized in lower case, so clients must read these property names in lower case.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class InvoiceUserDefineIndexDetailOutput : IBillUserDefineIndexAgreeOn
    {
        /// <summary>
        /// Together with BillType, this ties the values to a single bill.
        /// </summary>
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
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
        /// The decimal slots are nullable, so an unset value stays distinct from zero.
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
        /// The int slots are nullable, and each one has a matching BillDIYFullname property with
        /// the same number.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// Fullname slots 26 to 31 follow the numbering of the int slots above them, one for each.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }
        /// <summary>
        /// Slot 32 is a string again, after the typed ranges end.
        /// </summary>
        public string BillDIY_Ud32 { get; set; }
        /// <summary>
        /// Slots 33 to 50 are all strings under the BillDisplay prefix rather than BillDIY.
        /// </summary>
        public string BillDisplay_Ud33 { get; set; }
        public string BillDisplay_Ud34 { get; set; }
        public string BillDisplay_Ud35 { get; set; }
        public string BillDisplay_Ud36 { get; set; }
        public string BillDisplay_Ud37 { get; set; }
        public string BillDisplay_Ud38 { get; set; }
        public string BillDisplay_Ud39 { get; set; }
        public string BillDisplay_Ud40 { get; set; }
        public string BillDisplay_Ud41 { get; set; }
        public string BillDisplay_Ud42 { get; set; }
        public string BillDisplay_Ud43 { get; set; }
        public string BillDisplay_Ud44 { get; set; }
        public string BillDisplay_Ud45 { get; set; }
        public string BillDisplay_Ud46 { get; set; }
        public string BillDisplay_Ud47 { get; set; }
        public string BillDisplay_Ud48 { get; set; }
        public string BillDisplay_Ud49 { get; set; }
        public string BillDisplay_Ud50 { get; set; }

    }
}
