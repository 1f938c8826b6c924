using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary> 大屏连接组件参数 </summary>
    [Serializable]
    public class DiyDispalyColumnSelectorPageParams : PageBaseParams
    {
        /// <summary> 类型 )客户(客户），E（制单人） ，D（部门），P（商品），S（供应商） </summary>
        public string Type { get; set; }
        /// <summary> 选择器分组标记 </summary>
        public int SelectorGroup { get; set; }
    }
}
