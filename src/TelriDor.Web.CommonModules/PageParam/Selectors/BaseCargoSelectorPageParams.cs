using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 货位选择窗口
    /// </summary>
    [Serializable]
    public class BaseCargoSelectorPageParams : PageBaseParams
    {
        /// <summary>
        /// Constructor sets nothing; Kid stays 0 and Filter stays null until a caller assigns them.
        /// </summary>
        public BaseCargoSelectorPageParams()
        {

        }

        /// <summary>
        /// 是否是选择器
        /// </summary>
        public bool IfMultLimit { get; set; }
        /// <summary>
        /// 过滤文
        /// </summary>
        public string Filter { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int Kid { get; set; }
    }
}
