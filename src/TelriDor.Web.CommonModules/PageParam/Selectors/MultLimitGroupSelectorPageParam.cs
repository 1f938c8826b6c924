/*
 * Holds only a Filter string for a selector page; the empty constructor leaves it null.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
     [Serializable]
    public class MultLimitGroupSelectorPageParam : PageBaseParams
    {
        public string Filter { get; set; }
        public MultLimitGroupSelectorPageParam()
        {
        }
    }
}
