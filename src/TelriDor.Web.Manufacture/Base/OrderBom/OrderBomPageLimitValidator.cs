/*
 * Answers permission checks for the order BOM base-data page and exposes the same flags to it.
 * Invoke casts the requested limit to OrderBomPagePowerItem and returns the matching LimitSetting
 * value. DataBind returns five of those flags under the keys LimitSetting_PRINT, _EXPORT, _MODIFY,
 * _VIEW and _DELETE.
 */
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using Galbenia.Dependency;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    /// <summary>
    /// 页面权限控制 - 订单BOM基础资料
    /// </summary>
    public class OrderBomPageLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        //权限验证
        public bool Invoke(ILimitData data)
        {
            switch ((OrderBomPagePowerItem)data.LimitEnum)
            {
                case OrderBomPagePowerItem.SeePage:
                    return LimitSetting.LIMIT_ORDERBOM_BASE_VIEW;
                case OrderBomPagePowerItem.Modify:
                    return LimitSetting.LIMIT_ORDERBOM_BASE_MODIFY;
                case OrderBomPagePowerItem.Delete:
                    return LimitSetting.LIMIT_ORDERBOM_BASE_DELETE;
                case OrderBomPagePowerItem.Print:
                    return LimitSetting.LIMIT_ORDERBOM_BASE_PRINT;
                case OrderBomPagePowerItem.Export:
                    return LimitSetting.LIMIT_ORDERBOM_BASE_EXPORT;
                default:
                    // Any item not listed above, including an unknown value cast from the limit
                    // data, is allowed.
                    return true;
            }
        }

        //设置上下文 
        public BinderLimitList DataBind(IPageController controller)
        {
            // Audit is not among these keys; OrderBomList publishes it as isAudit and checks it in
            // its own web methods.
            var limitList = new BinderLimitList();

            limitList.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_ORDERBOM_BASE_PRINT); //打印
            limitList.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_ORDERBOM_BASE_EXPORT); //导出
            limitList.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_ORDERBOM_BASE_MODIFY); //修改
            limitList.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_ORDERBOM_BASE_VIEW);//查看
            limitList.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_ORDERBOM_BASE_DELETE);//删除

            return limitList;
        }
    }
}
