/*
 * Serializable page parameters that carry the start and end dates as plain strings.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Sale.MultiReport
{
  [Serializable]
   public class MultiDetailCondition: PageBaseParams
    {
         public string startdate { get; set; }
         public string enddate { get; set; }

       
    }
}
