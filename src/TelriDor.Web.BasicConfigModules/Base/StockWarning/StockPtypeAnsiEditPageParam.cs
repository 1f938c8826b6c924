/*
 * Page parameters for the stock warning analysis edit page, carrying the kclx and pjfw values its
 * controller puts into the template.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.StockWarning
{
    /// <summary> 
    /// 库存情况查询
    /// </summary> 

    [Serializable]
    public class StockPtypeAnsiEditPageParam : PageBaseParams
    {
        public string kclx { get; set; }
        public string pjfw { get; set; }
    }
}
