/*
 * Serializable paging parameters shaped like a price-rule priority row: rule and price identities,
 * codes and names, comment, maker, auditor, state and sales-type name, mostly as strings.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos
{
    [System.SerializableAttribute()]
    public class PriceRulePriorityDto : PageBaseParams
    {
        public string priceruleid
        {
            get; set;
        }
        public string usercode
        {
            get; set;
        }
        public string fullname
        {
            get; set;
        }
        public string comment
        {
            get; set;
        }
        public string maker
        {
            get; set;
        }
        /// <summary>
        /// Non-nullable DateTime, so an unset createdate or vailddate holds DateTime.MinValue
        /// rather than null.
        /// </summary>
        public System.DateTime createdate
        {
            get; set;
        }
        public string auditor
        {
            get; set;
        }
        public System.DateTime vailddate
        {
            get; set;
        }
        public int priceid
        {
            get; set;
        }
        public string priceusercode
        {
            get; set;
        }
        public string pricefullname
        {
            get; set;
        }
        public string state
        {
            get; set;
        }
        public string stypefullname { get; set; }
    }
}
