using System;

namespace TelriDor.Web.DataValidate.Bases
{
    /// <summary>
    /// Filter for the stype (branch) lines: the parent code, user code and name searched, and
    /// whether stopped rows are shown.
    /// </summary>
    [Serializable]
    public class StypeLinePageQueryParams
    {
        public int Mode { get; set; }

        public string ParID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// 0: in use, 1: stopped
        /// </summary>
        public int IfDeleted { get; set; }
    }
}
