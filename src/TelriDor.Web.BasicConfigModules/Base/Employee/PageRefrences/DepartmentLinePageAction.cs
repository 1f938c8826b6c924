/*
 * Page permission descriptor that declares no limit items and no owning pages, and always reports
 * the page as a menu entry that is shown.
 */
using TelriDor.Web.Core.Operator.Power;
using System.Collections.Generic;


namespace TelriDor.Web.BasicConfigModules.Base.Employee.PageRefrences
{
    public class DepartmentLinePageAction : IPageLimit
    {
        public bool IsMenu => true;
        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem> { };
        }
        public List<System.Enum> GetPageOwner(System.Enum penum)
        {
            return new List<System.Enum> { };
        }
        public bool ShowMenu()
        {

            return true;
        }
    }
}
