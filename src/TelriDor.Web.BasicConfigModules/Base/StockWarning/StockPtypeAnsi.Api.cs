/*
 * Page controller for the stock warning analysis edit screen; Initialize passes kclx and pjfw from
 * the page parameters to the template.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.StockWarning
{
    /// <summary> 
    /// 库存商品预警分析
    /// </summary> 
	[Galbenia.Web.Script.NeedLogin]
	public class StockPtypeAnsiEdit : ParamsPagerController<StockPtypeAnsiEditPageParam>
	{
		public override void Initialize()
		{
			base.Initialize();
            // A null or empty kclx falls back to "合计库存".
            Context["kclx"] = string.IsNullOrEmpty(pageParams.kclx) ? "合计库存" : pageParams.kclx;
            Context["pjfw"]=pageParams.pjfw;
		}
	}
}
