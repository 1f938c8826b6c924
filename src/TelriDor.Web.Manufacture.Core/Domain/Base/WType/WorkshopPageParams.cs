/*
 * Carries the filter values for a workshop listing page on top of the shared paging parameters.
 * The line variant adds nothing of its own.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.WType
{
    [System.Serializable]
    public class WorkshopPageParams : PageBaseParams
    {
        public System.Boolean isline { get; set; }
        public System.Int32 Type { get; set; }
        public System.String ParID { get; set; }
        public System.String UserCode { get; set; }
        public System.String PyCode { get; set; }
        public System.String EID { get; set; }
        public System.String Name { get; set; }
        public System.String FullName { get; set; }
        /// <summary>
        /// Starts at -1 rather than 0, so a value that is never set can be told apart from an
        /// explicit 0.
        /// </summary>
        public int Deleted { get; set; } = -1;

        public bool ShowPath { get; set; }
    }

    /// <summary>
    /// 车间浏览页面参数
    /// </summary>
    [System.Serializable]
    public class WorkshopLinePageParams : WorkshopPageParams
    {
    }
}
