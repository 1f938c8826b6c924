/*
 * Parameters for the sale-order bill page, adding a stop value to the shared bill parameters.
 */
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using Newtonsoft.Json;

namespace TelriDor.Web.CoreModules.UI.Sale.SaleOrderBill
{
    public class SaleOrderPageParams : BillPageBaseParams
    {
        public int IsStop { get; set; }
    }
}
