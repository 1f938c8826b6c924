/*
 * Serializable pager filters for the department list: a deleted flag held as an int, and a parent
 * ID.
 */
using System;
using TelriDor.Web.Core.Pages;


namespace TelriDor.Web.BasicConfigModules.Base.Department.PagerRefrences
{
    [Serializable]
    public class DepartmentListPageParams : PageBaseParams
    {
        public int Deleted { get; set; }
        public string ParID { get; set; }
    }
}
