/*
 * Carries one detail row of a bill's user-defined values, marked serializable and pointed at
 * UserDefineBillDetailEntity through CreateMapTo. Most fields are nullable so a missing value can
 * be told apart from zero, though __RowIndex and InOrOut stay plain ints. Slot types per range
 * match the entity: strings for 1 to 15 and 32, decimals for 16 to 25, integers for 26 to 31.
 */
namespace TelriDor.Web.CommonModules.Validation.UserParam.Dto
{
    using Galbenia.AutoMappers;
    using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
    using TelriDor.Web.Models;
    using System;
    using TelriDor.Web.Core.Billings;

    /// <summary>
    /// Serializable lets runtime serializers that honor it handle instances, so any field added
    /// later must have a serializable type or those serializers fail.
    /// </summary>
    [Serializable]
    [CreateMapTo(typeof(UserDefineBillDetailEntity))]
    public class UserDefineBillDetailDto
    {
        /// <summary>
        /// Nullable here, whereas the entity's BillNumberID is a non-nullable long.
        /// </summary>
        public long? BillNumberId { get; set; }
        public BillType? BillType { get; set; }
        public int? ID { get; set; }
        /// <summary>
        /// A plain int like InOrOut below, so both read 0 when unset, unlike the nullable ID above.
        /// </summary>
        public int __RowIndex { get; set; }
        public int InOrOut { get; set; }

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
        /// SkipHandler marks only the decimal slots 16 to 25; the string and int slots carry no
        /// attribute.
        /// </summary>
        [SkipHandler()]
        public decimal? BillDIY_Ud16 { get; set; }
        [SkipHandler()]
        public decimal? BillDIY_Ud17 { get; set; }
        [SkipHandler()]
        public decimal? BillDIY_Ud18 { get; set; }
        [SkipHandler()]
        public decimal? BillDIY_Ud19 { get; set; }
        [SkipHandler()]
        public decimal? BillDIY_Ud20 { get; set; }
        [SkipHandler()]
        public decimal? BillDIY_Ud21 { get; set; }
        [SkipHandler()]
        public decimal? BillDIY_Ud22 { get; set; }
        [SkipHandler()]
        public decimal? BillDIY_Ud23 { get; set; }
        [SkipHandler()]
        public decimal? BillDIY_Ud24 { get; set; }
        [SkipHandler()]
        public decimal? BillDIY_Ud25 { get; set; }
        /// <summary>
        /// int? here against plain int on the entity, so a null slot has no direct counterpart on
        /// the entity side.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public int? BillDIY_Ud31 { get; set; }
        public string BillDIY_Ud32 { get; set; }
    }


}
