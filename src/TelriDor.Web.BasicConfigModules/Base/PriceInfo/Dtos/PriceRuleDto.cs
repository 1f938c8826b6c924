/*
 * Paging parameters plus one long billnumberid, which is 0 when not supplied.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos
{
    [System.SerializableAttribute()]
    public class PriceRuleDto : PageBaseParams
    {
        public long billnumberid
        {
            get; set;
        }
    }
}
