/*
 * Defines the input for saving a VIP card type, including a list of points-to-money exchange steps
 * that the card type service converts into a DataTable.
 */
using System.Collections.Generic;

namespace TelriDor.Web.VipModules.Core.VipCardTypeSet
{
    public class VipCardTypeSetEntity
    {
        public string Ntype { get; set; }
        public string Typename { get; set; }
        public string Discounttype { get; set; }
        public decimal? Cardtypediscount { get; set; }
        public string Ifjf { get; set; }
        public string Comment { get; set; }
        public int Validdate { get; set; }
        public int Validtype { get; set; }
        /// <summary>
        /// Sent to the stored procedure as the jfgz parameter.
        /// </summary>
        public int PointRules { get; set; }
        public decimal Givecent { get; set; }
        public int Typelevel { get; set; }
        public decimal Standardcent { get; set; }
        public decimal Deductcent { get; set; }
        public int VipCardTypeId { get; set; }
        public string IfBirthDay { get; set; }
        public decimal BirthDayMultiple { get; set; }
        public string IfDate { get; set; }
        public decimal DateMultiple { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int IfSalesIntegral { get; set; }
        public string etypeid { get; set; }
        public int CentToMoney { get; set; }
        /// <summary>
        /// May be null or empty; CentToMoneyTable then sends a table with no rows.
        /// </summary>
        public IList<IntegralExchangeEntity> Centtomoneyset { get; set; }
    }
    /// <summary>
    /// One exchange row; JfCent and JfMoney fill the JFCent and JFMoney columns.
    /// </summary>
    public class IntegralExchangeEntity
    {
        public decimal JfCent { get; set; }
        public decimal JfMoney { get; set; }
    }
}
