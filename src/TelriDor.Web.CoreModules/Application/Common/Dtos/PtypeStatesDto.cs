/*
 * Holds a gift flag and a state string for a product. GetPtypeStates returns a fixed list that
 * pairs code 0 with an empty label and code 1 with the gift label.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class PtypeStatesDto
    {
        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }

        public string State { get; set; }
        /// <summary>
        /// 获取商品状态
        /// </summary>
        /// <returns></returns>
        public static string GetPtypeStates()
        {
            return "0=,1=赠品";
        }
    }
}
