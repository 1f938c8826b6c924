/*
 * Serializable parameters for the employee line page: user code, name, pinyin code, parent id and
 * name, whether to show the path, and a deleted flag. ParId starts at "00000" rather than null, so
 * a page opened without a parent begins from that id.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Employee.PageRefrences
{
    /// <summary>
    ///员工档案页面参数
    /// </summary>
    [Serializable]
    public class ETyepLinePagePrams : PageBaseParams
    {

        ///<summary>
        /// 用户编码
        /// </summary> 
        public string UserCode
        {
            get;
            set;
        }
        /// <summary>
        /// 名称
        /// </summary>
        public string FullName
        {
            get;
            set;
        }
        /// <summary>
        /// 父ID
        /// </summary>
        public string ParId { get; set; } = "00000";

        /// <summary>
        /// 父名称
        /// </summary>
        public string ParentName
        {
            get;
            set;
        }
        /// <summary>
        /// 是否显示路径
        /// </summary>
        public bool ShowPath
        {
            get;
            set;
        }
        /// <summary>
        /// 拼音码
        /// </summary>
        public string PyCode
        {
            get;
            set;
        }

        /// <summary>
        /// Deleted state held as an int rather than a bool, which defaults to 0 when not set.
        /// </summary>
        public int IsDeleted
        {
            get;
            set;
        }
    }
}
