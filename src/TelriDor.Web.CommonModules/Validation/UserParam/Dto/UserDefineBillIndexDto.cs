/*
 * Carries a bill's header-level user-defined values and is pointed at UserDefineBillIndexEntity
 * through CreateMapTo. It also implements a set of agreement interfaces, so it can be handed to
 * code that works through those contracts instead of through this concrete type. Besides the bill
 * number, bill type and slots 1 to 32, typed per range as on the detail DTO, it holds display
 * strings 33 to 50 and six Fullname strings keyed to integer slots 26 to 31. Every value is
 * nullable, and the class holds no logic.
 */
namespace TelriDor.Web.CommonModules.Validation.UserParam.Dto
{
    using Galbenia.AutoMappers;
    using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
    using TelriDor.Web.Models;
    using System;
    using TelriDor.Web.Core.Billings;

    /// <summary>
    /// The class implements these interfaces implicitly, so any member they declare is met by a
    /// same-named public property here; renaming or retyping a property can therefore stop the
    /// class compiling.
    /// </summary>
    [Serializable]
    [CreateMapTo(typeof(UserDefineBillIndexEntity))]
    public class UserDefineBillIndexDto : IBillUserDefineIndexAgreeOn, IBillUserDefineAgreeOn, IBillUserDefineStringAgreeOn, IAgreeOn, TelriDor.IModel, IBillUserDefineNumberAgreeOn, IBillUserDefineBaseSelectorAgreeOn
    {
        /// <summary>
        /// long? here, while the entity holds a non-nullable long named BillNumberID.
        /// </summary>
        public long? BillNumberId { get; set; }
        public BillType? BillType { get; set; }

        /// <summary>
        /// Strings for slots 1 to 15, as on the entity; slot 32 below is a string too.
        /// </summary>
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
        /// SkipHandler marks only the decimal slots 16 to 25, matching the detail DTO.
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
        /// Nullable here but plain int on the entity, so a null slot has no direct counterpart
        /// there.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public int? BillDIY_Ud31 { get; set; }
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// Display slots 33 to 50 continue the numbering straight after slot 32 and, as on the
        /// entity, are plain strings.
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

        /// <summary>
        /// One string for each integer slot 26 to 31, matched by suffix; UserDefineBillIndexEntity
        /// has no such fields, while the detail entity has a similar set named BillDIYFullName.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }
    }

}
