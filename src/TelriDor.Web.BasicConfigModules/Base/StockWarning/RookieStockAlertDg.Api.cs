/*
 * Page controller for the stock upper/lower limit alarm setting screen; Initialize passes the raw
 * page parameters to the template under "obj".
 */
using System;
using System.Collections.Generic;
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
    /// 库存上下限报警设置
    /// </summary> 
    [Galbenia.Web.Script.NeedLogin]
    public class StockAlermPlSet : Galbenia.Web.Script.Page
	{
		public override void Initialize()
		{
			base.Initialize();

            // The explicit cast throws InvalidCastException if pageParams does not implement
            // IDictionary<string, Object>.
            Context["obj"] = (IDictionary<string, Object>)pageParams;
		}
	}
}
