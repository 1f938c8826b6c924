/*
 * Carries a carriage-unit selector's filter text and derives the search Mode from it.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class CarriageUnitSelectorPageParam : PageBaseParams
    {
        public CarriageUnitSelectorPageParam()
        {
            // Set so that Mode starts from an empty filter.
            filter = string.Empty;
        }

        public string filter { get; set; }
        public string Mode
        {
            get
            {
                // A filter such as "abc" yields "FullNameOrUserCode"; an empty filter yields an
                // empty mode.
                if (filter.IsNotNullOrEmpty())
                {
                    return "FullNameOrUserCode";
                }
                else
                {
                    return string.Empty;
                }
            }
        }
    }
}
