/*
 * Declares the page parameters for a stock-detail condition page, and a controller whose
 * initialization copies the single product caption from those parameters into the page context.
 */
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using System;
using System.Web;
using Galbenia.Web;
using Galbenia.Web.UI;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniStock
{
    [Serializable]
    public class ShowStockDetailConditionPageParam : PageBaseParams
    {
        public bool IsSelectAll { get; set; }
        /// <summary>
        /// 当只选择一条商品时，需传入该商品名称
        /// </summary>
        public string SinglePtypeCaption { get; set; }
    }

    public class ShowLineCondition : ParamsPagerController<ShowStockDetailConditionPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Runs after base.Initialize(); the caption goes into the context as given, including
            // null, because nothing checks it.
            Context["SinglePtypeCaption"] = base.pageParams.SinglePtypeCaption;
        }
    }
}
