/*
 * Holds two integer codes: one for the policy when a price is above the top price, and one for
 * when it is below the floor price.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [EntityClass(LowerCaseKey = true)]
    public class PriceStyleDto
    {
        /// <summary>
        /// 高于顶价处理策略
        /// </summary>
        public int IsTopPolicy { get; set; }

        /// <summary>
        /// 低于底价处理策略
        /// </summary>
        public int IsDownPolicy { get; set; }
    }
}
