/*
 * Carries VIP card type settings that map onto VipCardTypeSetEntity, with ScanProperty set on the
 * mapping attribute. IntegralExchangeDto pairs a points amount with a money amount, maps to
 * IntegralExchangeEntity, and a list of these travels in Centtomoneyset.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.VipModules.Core.VipCardTypeSet;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.VipModules.Application.VipCardTypeSet.Dtos
{
    [CreateMapTo(typeof(VipCardTypeSetEntity), ScanProperty = true)]
    public class VipCardTypeSetDto
    {
        public string Ntype { get; set; }

        public string Typename { get; set; }

        public string Discounttype { get; set; }

        /// <summary>
        /// Nullable, unlike the other decimal settings, so an absent discount reaches the entity as
        /// null instead of 0.
        /// </summary>
        public Decimal? Cardtypediscount { get; set; }

        public string Ifjf { get; set; }

        public string Comment { get; set; }

        public int Validdate { get; set; }

        public int Validtype { get; set; }

        public int PointRules { get; set; }

        public Decimal Givecent { get; set; }

        public Int32 Typelevel { get; set; }

        public Decimal Standardcent { get; set; }

        public Decimal Deductcent { get; set; }

        public Int32 VipCardTypeId { get; set; }

        public string IfBirthDay { get; set; }

        public Decimal BirthDayMultiple { get; set; }

        public string IfDate { get; set; }

        public Decimal DateMultiple { get; set; }

        public String StartDate { get; set; }

        public String EndDate { get; set; }

        public int IfSalesIntegral { get; set; }

        public string etypeid { get; set; }
        
        public int CentToMoney { get; set; }
        /// <summary>
        /// Not initialised, so it stays null unless the caller supplies a list.
        /// </summary>
        public IList<IntegralExchangeDto> Centtomoneyset { get; set; }
    }
    [CreateMapTo(typeof(IntegralExchangeEntity))]
    public class IntegralExchangeDto
    {
        /// <summary>
        /// JfCent holds the points side of an exchange pair and JfMoney holds the money side.
        /// </summary>
        public decimal JfCent { get; set; }
        public decimal JfMoney { get; set; }
    }
}
