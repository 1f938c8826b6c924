/*
 * Permission descriptor for the employee line page with empty limit-item and owner lists, where
 * IsMenu and ShowMenu both return true unconditionally.
 */
using TelriDor.Web.Core.Operator.Power;
using System.Collections.Generic;


namespace TelriDor.Web.BasicConfigModules.Base.Employee.PageRefrences
{
    public class ETypeLinePageAction : IPageLimit
    {
        public bool IsMenu => true;
        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem> { 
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
