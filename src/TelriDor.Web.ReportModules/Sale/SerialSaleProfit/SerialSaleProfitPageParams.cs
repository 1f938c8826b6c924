/*
 * Serves as the page's parameter type and adds nothing to PageBaseParams.
 */
using TelriDor.Web.Core.Pages;
using System;
using System.Web;

namespace TelriDor.Web.ReportModules.Sale.SerialSaleProfit
{
    [Serializable]
    public class SerialSaleProfitPageParams : PageBaseParams
    {
       
    }
}
