/*
 * Returns a single "save" LogicItemAction for the FixedDep page. It is true only when the Save
 * power item is granted and either the depreciation bill limit or the depreciation modify limit is
 * on. For example, Save granted with both limits off gives false.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Expense.FixedDepBill
{
    public class FixedDepBillPageAction : BasePageLimitAction<FixedDepBillPagePowerItem>
    {
        public override List<LimitItem> GetLimitItem()
        {
            var pageValue = new List<LimitItem>
            {
                new LogicItemAction(() => this[FixedDepBillPagePowerItem.Save] && (   //判断保存时是否有保存权限
                                                      LimitSetting.LIMIT_FIXED_DEPRECIATION_ITEMS_BILL 
                                                   || LimitSetting.LIMIT_FIXED_DEPRECIATION_ITEMS_MODIFY))
                {
                    ParamName = "save"
                }
            };
            return pageValue;
        }
    }
}
