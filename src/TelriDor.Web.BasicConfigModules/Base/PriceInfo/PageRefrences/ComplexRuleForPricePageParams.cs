/*
 * Paging parameters narrowed by a long billnumberid and an int state, both 0 when omitted.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.PageRefrences
{
    [System.SerializableAttribute()]
    public class ComplexRuleForPricePageParams : PageBaseParams
    {
        public long billnumberid
        {
            get; set;
        }
        public int state
        {
            get; set;
        }
    }
}
