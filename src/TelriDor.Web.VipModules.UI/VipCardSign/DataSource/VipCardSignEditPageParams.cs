/*
 * A serializable parameter set that carries a VIP card's identity, holder details, balances and
 * flags to the card edit page. Dates, amounts and most flags are held as strings, so any parsing
 * is left to the code that reads them.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.VipModules.UI.VipCardSign.DataSource
{
    [Serializable]
    public class VipCardSignEditPageParams : PageBaseParams
    {
        /// <summary>
        /// Cid and Tid are ints and read as 0 when not supplied.
        /// </summary>
        public int Cid { get; set; }
        public int Tid { get; set; }
        public string Vipcardcode{ get; set; }  
        public string Name{ get; set; }  
        public string Sex{ get; set; }  
        public string Birthday{ get; set; }  
        public string Tel{ get; set; }  
        public string Addr{ get; set; }  
        public string Postcode{ get; set; }  
        public string Trade{ get; set; }  
        public string Idcard{ get; set; }  
        public string Ename{ get; set; }  
        public string Enddate{ get; set; }  
        /// <summary>
        /// Deleted is an int flag and defaults to 0 when not set.
        /// </summary>
        public int Deleted{ get; set; }  
        public string Comment{ get; set; }  
        public string Beginmoney{ get; set; }  
        public string Begincent{ get; set; }  
        public string Scz{ get; set; }  
        public string IniChargeMoney { get; set; }  
        public string AccumulateChargeMoney{ get; set; }  
        public string BalanceChargeMoney{ get; set; }  
        public string Createdate{ get; set; }  
        public string Iscz{ get; set; }  
        public string Oper{ get; set; }  
        public string KeyWord { get; set; }  
    }
}
