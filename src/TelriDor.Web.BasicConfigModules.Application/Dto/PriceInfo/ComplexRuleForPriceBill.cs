/*
 * Describes a complex price-rule bill as it travels to and from the client: a header of rule
 * settings, dates kept as text and audit fields, plus several detail lists of stores, VIP card
 * ranges, typed rows and prices. The DTO is filled from ComplexRuleForPriceEntity and passed
 * through ComplexRuleForPriceBillDtoValidator, which parses StartDate and EndDate. The two small
 * Load inputs carry the keys for reading an existing bill and are mapped onto their own domain
 * entities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo;
using TelriDor.Web.FrameWorks.Dtos;

using TelriDor.Web.BasicConfigModules.Application.Dto.PriceInfo.Validation;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.PriceInfo
{
    /// <summary>
    /// Mapping runs only from ComplexRuleForPriceEntity to this DTO, and the Validator attribute
    /// ties it to the date-order check. Keys are written in lower case.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(typeof(ComplexRuleForPriceEntity))]
    [Validator(typeof(ComplexRuleForPriceBillDtoValidator))]
    public class ComplexRuleForPriceBillDto: BillEntityDto
    {
        public Nullable<int> ID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public Nullable<int> PriceBillIndexID { get; set; }

        public byte VipConfig { get; set; }

        public byte StoresConfig { get; set; }

        public byte KConfig { get; set; }

        public byte DConfig { get; set; }

        public byte EConfig { get; set; }

        public byte BConfig { get; set; }



        /// <summary>
        /// Kept as text. The validator converts StartDate and EndDate with Convert.ToDateTime only
        /// when both are non-empty, and it rejects a start later than the end with a
        /// BasicException. Text that cannot be parsed makes Convert.ToDateTime throw a
        /// FormatException.
        /// </summary>
        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public string PriceDay { get; set; }

        public string Comment { get; set; }

        public byte State { get; set; }

        public Nullable<int> Maker { get; set; }

        public string MakerName { get; set; }

        public Nullable<int> Auditor { get; set; }

        public string Auditorname { get; set; }


        public string VaildDate { get; set; }

        public string VaildDateStr { get; set; }


        public Nullable<int> Vitiator { get; set; }

        public string Vitiatorname { get; set; }

        public string DeletedDate { get; set; }

        public string DeletedDateStr { get; set; }

        public string billdate { get; set; }

       

        public string CreateDate { get; set; }
        public string CreateDateStr { get; set; }

        public byte VipDiscountEnable { get; set; }

        public byte BtypeDiscountEnable { get; set; }

        public byte AdditionalDiscountEnable { get; set; }

        public Nullable<int> Flag { get; set; }

        public Nullable<int> SID { get; set; }

        public string sFullName { get; set; }

        public int BillType { get; set; }


        /// <summary>
        /// Each list below holds rows of the matching Bas_PriceRule_* class. None is initialised
        /// here, so a list left unbound stays null.
        /// </summary>
        public List<Bas_PriceRule_VipConfig_Entity> detailsVIP { get; set; }
        public List<Bas_PriceRule_StoresConfig_Entity> StoresConfigDetails { get; set; }

        public List<Bas_PriceRule_EConfig_Entity> detailsPRE { get; set; }
        public List<Bas_PriceRule_BConfig_Entity> detailsBT { get; set; }
        /// <summary>
        /// Uses the same row class as detailsBT, so both lists share one shape and differ only in
        /// which list a row sits in.
        /// </summary>
        public List<Bas_PriceRule_BConfig_Entity> detailsDealBT { get; set; }
        public List<Bas_PriceRule_KConfig_Entity> detailsKT { get; set; }
        public List<Bas_PriceRule_Stype_Entity> StypeDetails { get; set; }
        
        public List<Bas_PriceRule_Price_Entity> PriceDetails { get; set; }

    }
    public class Bas_PriceRule_VipConfig_Entity
    {
        /// <summary>
        /// Pairs a type id with a start and an end card number, both kept as strings.
        /// </summary>
        public int viptypeid { get; set; }
        public string StartCardNum { get; set; }
        public string EndCardNum { get; set; }
    }
    public class Bas_PriceRule_StoresConfig_Entity
    {
        public int MDID { get; set; }
        public string usercode { get; set; }
        public string fullname { get; set; }
    }
    public class Bas_PriceRule_EConfig_Entity
    {
        /// <summary>
        /// The EConfig, BConfig, KConfig and Stype rows share one layout of integer key, usercode,
        /// fullname, typeId, sonnum and deleted. Only the name of the integer key differs.
        /// </summary>
        public int EID { get; set; }
        public string usercode { get; set; }
        public string fullname { get; set; }
        public string typeId { get; set; }
        public int sonnum { get; set; }
        public int deleted { get; set; }
    }
    public class Bas_PriceRule_BConfig_Entity
    {
        public int BID { get; set; }
        public string usercode { get; set; }
        public string fullname { get; set; }
        public string typeId { get; set; }
        public int sonnum { get; set; }
        public int deleted { get; set; }
    }
    public class Bas_PriceRule_KConfig_Entity
    {
        public int KID { get; set; }
        public string usercode { get; set; }
        public string fullname { get; set; }
        public string typeId { get; set; }
        public int sonnum { get; set; }
        public int deleted { get; set; }
    }
    public class Bas_PriceRule_Stype_Entity
    {
        public int SID { get; set; }
        public string usercode { get; set; }
        public string fullname { get; set; }
        public string typeId { get; set; }
        public int sonnum { get; set; }
        public int deleted { get; set; }
    }
    public class Bas_PriceRule_Price_Entity
    {
        public int ID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string CID { get; set; }
    }

    /// <summary>
    /// Carries a long bill number id for loading a price-rule bill and is mapped onto
    /// LoadPriceRuleBillEntity.
    /// </summary>
    [CreateMapTo(typeof(LoadPriceRuleBillEntity))]
    public class LoadPriceRuleBillInput
    {
        public long billnumberid { get; set; }
    }
    /// <summary>
    /// Input for loading a bill by Promoruleid. Oper and PriceDetailid are passed to LoadBillEntity
    /// as given.
    /// </summary>
    [CreateMapTo(typeof(LoadBillEntity))]
    public class LoadBillInput
    {
        public int Promoruleid { get; set; }
        public string Oper { get; set; }
        public string PriceDetailid { get; set; }
    }



   

}
