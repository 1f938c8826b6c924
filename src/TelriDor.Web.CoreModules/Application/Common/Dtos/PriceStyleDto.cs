using Galbenia.Web.Ajax;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    /// <summary>
    /// 价格政策
    /// </summary>
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class PriceStyleDto
    {
        /// <summary>
        /// 是否存在上保
        /// </summary>
        public int IsTopPolicy { get; set; }
        /// <summary>
        /// 是否存在下保
        /// </summary>
        public int IsDownPolicy { get; set; }
    }
}
