/*
 * Paging parameters with one string Stypeid, null unless the caller sets it.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos
{
    [System.SerializableAttribute()]
    public class PriceRulePrioritySetDto : PageBaseParams
    {
        public string Stypeid
        {
            get; set;
        }
    }
}
