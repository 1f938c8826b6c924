using System.Collections.Generic;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.Combination.PageRefrences
{
    /// <summary>
    /// 组合商品查询页面权限注册.
    /// </summary>
    public class CombinationProductQueryPageAction : BasePageLimitAction<CombinationProductQueryPagePowerItem>
    {
        /// <summary>
        /// Gets the limit items of this page.
        /// </summary>
        /// <returns>The limit item.</returns>
        public override List<LimitItem> GetLimitItem()
        {
            // This page registers no permission items.
            return new List<LimitItem>();
        }
    }
}
