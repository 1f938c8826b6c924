/*
 * Permission descriptor for the employee edit page: it lists no limit items or owners, marks the
 * page as a menu item, and always shows it.
 */
using TelriDor.Web.Core.Operator.Power;
using System.Collections.Generic;


namespace TelriDor.Web.BasicConfigModules.Base.Employee.PageRefrences
{
    public class ETypeEditPageAction : IPageLimit
    {
        public bool IsMenu => true;
        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem>
            {
            };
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
