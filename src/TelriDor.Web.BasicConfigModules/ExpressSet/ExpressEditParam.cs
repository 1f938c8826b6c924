/*
 * Serializable parameters for the express company edit page. The page treats Type 2 as a copy of
 * record Id, and PageId names the list page whose provider supplies navigation.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.ExpressSet
{
    [Serializable]
    public class ExpressEditParam : PageBaseParams
    {
        /// <summary>
        /// 添加或修改（1修改2添加）
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 是否停用
        /// </summary>
        public int Deleted { get; set; }


        /// <summary>
        /// 传过来的客运管理的pageid
        /// </summary>
        public string PageId { get; set; }
    }
}
