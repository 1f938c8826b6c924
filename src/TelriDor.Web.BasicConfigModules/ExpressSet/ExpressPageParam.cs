/*
 * List filters for the express company page. UserCode and FullName are partial matches, and IsStop
 * defaults to 1, which hides stopped companies.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.ExpressSet
{
    [Serializable]
    public class ExpressPageParam : PageBaseParams
    {
        /// <summary>
        /// 客运代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 快运名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 是否显示已删除的
        /// </summary>
        public int IsStop { get; set; } = 1;


    }
}
