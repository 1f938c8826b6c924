/*
 * Shows the result of purchase bill generation. The result rows and two display flags are taken
 * from the page parameters and passed to the view unchanged.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;
using System.Web;

namespace TelriDor.Web.ReportModules.Common.BuyAutoGenerateBill
{
    /// <summary>
    /// 采购单据生成结果提示
    /// </summary>
    public class BuyAutoGenerateBillTip : ParamsPagerController<BuyAutoGenerateBillTipParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Nothing is checked here, so a null ResultData reaches the view as null.
            Context["ResultData"] = this.pageParams.ResultData;
            Context["IsShowBFullname"] = this.pageParams.IsShowBFullname;
            Context["IsShowKFullname"] = this.pageParams.IsShowKFullname;
        }
    }

    /// <summary>
    /// BuyAutoGenerateBillTip页面回调参数
    /// </summary>
    [Serializable]
    public class BuyAutoGenerateBillTipParam : PageBaseParams
    {

        /// <summary>
        /// Both flags default to false when the caller does not set them.
        /// </summary>
        public bool IsShowBFullname
        {
            get;
            set;
        }

        public bool IsShowKFullname
        {
            get;
            set;
        }

        public HashObjectList ResultData
        {
            get;
            set;
        }
    }
}
