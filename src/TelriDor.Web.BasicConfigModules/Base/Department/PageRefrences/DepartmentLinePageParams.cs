/*
 * Defines the filter parameters for the department line page, together with a page-limit class.
 * ParId defaults to "00000", the same value the line-page provider falls back to. IsDeleted is an
 * int that is passed on as the ifdeleted search flag. DepartmentListPageAction marks the page as a
 * visible menu entry with no limit items or owners.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.Department.PageRefrences
{
    [Serializable]
    public class DepartmentLinePageParams : PageBaseParams
    {
        public string ParId { get; set; } = "00000";
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Comment { get; set; }
        public string ParentName { get; set; }
        public Boolean ShowPath { get; set; }
        public string PyCode { get; set; }

        public int IsDeleted { get; set; }
    }

    public class DepartmentListPageAction : IPageLimit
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
