/*
 * Supplies BasePageLimitAction with this page's limited items, which is a single ItemAction for
 * PromoRuleBillPagePowerItem.Save with ParamName "save".
 */
using System.Collections.Generic;
using Galbenia.Web;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill;

namespace TelriDor.Web.CoreModules.UI.Sale.PromoRuleBill
{
    /// <summary> 促销页面的修改删除权限 </summary>
    [TelriDor.Web.Core.Operator.Power.Power("促销新增", false)]
    public class PromoRuleBillPageAction : BasePageLimitAction<PromoRuleBillPagePowerItem>
    {
        /// <summary>
        /// 获取有限制的项
        /// </summary>
        /// <returns></returns>
        public override List<LimitItem> GetLimitItem()
        {
            List<LimitItem> list = new List<LimitItem>();
            // Save is the only entry, so it is the one action this page reports as limited; any
            // other limited action needs its own ItemAction added to this list.
            list.Add(new ItemAction(PromoRuleBillPagePowerItem.Save) { ParamName = "save" });
            return list;
        }
    }
}
