/*
 * Filter values for the membership card selector on PageBaseParams. There is no constructor, so
 * IfMult and IsAll start false, SID at 0 and the text fields at null.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 会员卡选单页面参数
    /// </summary>
    [System.Serializable]
    public class VipCardSelectorPageParam : PageBaseParams
    {
        public bool IfMult { get; set; }
        public string VipCardCode { get; set; }
        public string BName { get; set; }
        public string BTel { get; set; }
        public string BidCard { get; set; }

        public string EndDate { get; set; }

        public string IsCz { get; set; }
        public bool IsAll { get; set; }
        public int SID { get; set; }
    }
}
