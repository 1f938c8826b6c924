/*
 * Holds the currency selector's serializable query state: IfMult, Filter, and a Mode derived on
 * each read. Mode is empty unless Filter passes IsNotNullOrEmpty, in which case it is
 * FullNameOrUserCode.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportCurrencySelector
{
    [Serializable]
    public class ReportCurrencySelectorPageParam : PageBaseParams
    {
        public ReportCurrencySelectorPageParam()
        {

        }
        public bool IfMult { get; set; }
        public string Filter { get; set; }
        public string Mode
        {
            get
            {
                if (!Filter.IsNotNullOrEmpty())
                {
                    return string.Empty;
                }
                return "FullNameOrUserCode";
            }
        }
    }
}
