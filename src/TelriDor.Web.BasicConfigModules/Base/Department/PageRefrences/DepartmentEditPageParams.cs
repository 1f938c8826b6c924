/*
 * Defines the parameters passed to the department edit page, together with a page-limit class for
 * it. DepartmentEditPageParams is serializable; FromPage defaults to an empty string and every
 * other member starts at its type default. DepartmentEditPageAction always reports the page as a
 * menu entry to show and returns empty lists of limit items and page owners, so it declares no
 * extra permission items.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.Department.PageRefrences
{
    [Serializable]
    public class DepartmentEditPageParams : PageBaseParams
    {
        public int Type { get; set; }
        public int CopyType { get; set; }
        public int Id { get; set; }
        public String ParentTypeId { get; set; }
        public String UserCode { get; set; }
        public int CopyEid { get; set; }
        public string typeid { get; set; }

        public string comment { get; set; }
        public int Ifdelete { get; set; }
        public string FromPage { get; set; } = "";

        public string PageId { get; set; }
        public string Sort { get; set; }
        public string Order { get; set; }
    }

    public class DepartmentEditPageAction : IPageLimit
    {
        public bool IsMenu
        {
            get
            {
                return true;
            }
        }

        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem>();
        }

        public List<Enum> GetPageOwner(Enum penum)
        {
            return new List<Enum>();
        }

        public bool ShowMenu()
        {
            return true;
        }
    }
}
