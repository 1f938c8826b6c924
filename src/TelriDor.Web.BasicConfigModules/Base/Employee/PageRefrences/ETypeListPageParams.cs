/*
 * Serializable parameters for the employee list page, carrying a parent class id and an int
 * deleted flag that defaults to 0.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Employee.PageRefrences
{
    /// <summary>
    /// 员工档案页面参数
    /// </summary>
    [Serializable]
    public class ETypeListPageParams : PageBaseParams
    {
        /// <summary>
        /// 是否已删除
        /// </summary>
        public int Deleted { get; set; }

        /// <summary>
        /// 父类编码
        /// </summary>
        public string ParID
        {
            get;
            set;
        }

    }
}
