/*
 * Same permission shape for the employee list page: no limit items, no page owners for any penum,
 * and the menu entry is always shown.
 */
using TelriDor.Web.Core.Operator.Power;
using System.Collections.Generic;


namespace TelriDor.Web.BasicConfigModules.Base.Employee.PageRefrences
{
    public class ETypeListPageAction : IPageLimit
    {
        public bool IsMenu => true;
        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem> {
                };
        }
        public List<System.Enum> GetPageOwner(System.Enum penum)
        {
            return new List<System.Enum>{ };
        }
        public bool ShowMenu()
        {

            return true;
        }
    }
}
