/*
 * Serializable query parameters for the area line page.
 */
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Area.PageRefrences
{
    [Serializable]
    public class AreaLinePageParams : PageBaseParams
    {
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string ParentName { get; set; }
        /// <summary>
        /// Defaults to "00000", the same root parent the area data sources fall back to when none
        /// is given.
        /// </summary>
        public string ParId { get; set; } = "00000";
        public string TypeId { get; set; }
        public bool ShowPath { get; set; }
        public string PyCode { get; set; }
        public int IsDeleted { get; set; }
    }
}
