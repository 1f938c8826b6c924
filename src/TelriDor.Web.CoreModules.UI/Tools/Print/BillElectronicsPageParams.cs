/*
 * Adds bill identifiers, a deal, an item code and name, and quantity, tax total and pack totals to
 * the inherited page parameters, and is marked Serializable.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.Print
{
    [Serializable]
    public class BillElectronicsPageParams : PageBaseParams
    {
        public long BillnumberId { get; set; }

   
        public int BillType { get; set; }
        public string BillCode { get; set; }

        public string Billguid { get; set; }

        public int KoutID { get; set; }
        public int DealbID { get; set; }

        public string dealbidName { get; set; } 

        public string UserCode { get; set; }
        public string FullName { get; set; }

        /// <summary>
        /// MQty and totalpacks are decimal here, whereas BillElectronicsInput holds Qty and
        /// TotalPacks as int.
        /// </summary>
        public decimal MQty { get; set; }
        public decimal NTaxtotal { get; set; }
        public decimal totalpacks { get; set; }
    }

}
