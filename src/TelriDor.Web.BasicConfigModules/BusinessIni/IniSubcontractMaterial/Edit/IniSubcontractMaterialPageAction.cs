/*
 * Sets the permission rule for the page's "save" action, which the Save method's MethodAuthority
 * refers to: saving is allowed only with the Save power item plus either the gathering-bill or
 * gathering-modify limit.
 */
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniSubcontractMaterial.Edit
{
    [Power("期初库存", false)]
    public class IniSubcontractMaterialPageAction : BasePageLimitAction<IniSubcontractMaterialPagePowerItem>
    {
        public override List<LimitItem> GetLimitItem()
        {
            List<LimitItem> limits = new List<LimitItem>();


            limits.Add(new LogicItemAction(() => this[IniSubcontractMaterialPagePowerItem.Save]
                    && (LimitSetting.LIMIT_GATHERING_BILL || LimitSetting.LIMIT_GATHERING_MODIFY))
            { ParamName = "save" });



            return limits;
        }
    }
}
