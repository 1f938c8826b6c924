/*
 * Power descriptor for the common carriage unit page. It declares no limit items and no owner
 * pages.
 */
namespace TelriDor.Web.BasicConfigModules.Base.Carriage.PageActions
{
    using System;
    using TelriDor.Web.Core.Operator.Power;

    [Power("常用承运单位", false)]
    public class CarriageUnitListPageAction : IPageLimit
    {
        public Type PageActionType => null;

        public System.Collections.Generic.List<LimitItem> GetLimitItem()
        {
            return new System.Collections.Generic.List<LimitItem>();
        }

        /// <summary>
        /// ShowMenu and IsMenu both return false, so this page never appears as a menu entry.
        /// </summary>
        public bool ShowMenu()
        {
            return false;
        }

        public Boolean IsMenu => false;

        /// <summary>
        /// 获取页面的上级节点的枚举
        /// </summary>
        /// <param name="penum">页面的枚举</param>
        /// <returns></returns>
        public System.Collections.Generic.List<Enum> GetPageOwner(Enum penum)
        {
            return new System.Collections.Generic.List<Enum>();
        }
    }
}
