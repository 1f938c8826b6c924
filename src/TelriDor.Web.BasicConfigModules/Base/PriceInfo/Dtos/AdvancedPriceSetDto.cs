/*
 * Holds advanced price settings: two integer fields for combined pricing and unified priority,
 * plus a list of detail rows, each carrying a bill name, a bill type and two integer policy
 * fields.
 */
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos
{
    public class AdvancedPriceSetDto
    {
        public int iscombineprice
        {
            get;set;
        }

        public int isunifiedpriority
        {
            get; set;
        }

        public IList<AdvancedPriceDetail> details
        {
            get; set;
        }
    }

    public class AdvancedPriceDetail
    {
        public string BillName
        {
            get;set;
        }
        public int IsTopPolicy
        {
            get; set;
        }
        public int IsDownPolicy
        {
            get; set;
        }
        public int BillType
        {
            get; set;
        }
    }
}
