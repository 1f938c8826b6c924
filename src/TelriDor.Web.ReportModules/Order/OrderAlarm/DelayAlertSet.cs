/*
 * Prepares the delay-alert settings dialog from its page parameters. The initial day count and
 * date go into one obj context entry. DelayType becomes two check flags: checkDay is true for 1
 * and checkDate is true for 2. Any other value leaves both flags false.
 */
using System;
using System.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;


namespace TelriDor.Web.ReportModules.Order.OrderAlarm
{
    public class DelayAlertSet : ParamsPagerController<DelayAlertSetPageParams>
    {
        override public void Initialize()
        {
            base.Initialize();
            HashObject obj = new HashObject();
            // DelayDay is nullable, so obj["delayDay"] can hold null.
            obj["delayDay"] = this.pageParams.DelayDay;
            obj["delayDate"] = this.pageParams.DelayDate;
            this.Context["obj"] = obj;

            this.Context["checkDay"] = this.pageParams.DelayType == 1 ? true : false;
            this.Context["checkDate"] = this.pageParams.DelayType == 2 ? true : false;
        }
    }

    [Serializable]
    public class DelayAlertSetPageParams : PageBaseParams
    {
        /// <summary>
        /// 初始延期时间类型
        /// </summary>
        public int DelayType { get; set; }

        /// <summary>
        /// 初始延期时间
        /// </summary>
        public int? DelayDay { get; set; }

        /// <summary>
        /// 初始延期日期
        /// </summary>
        public string DelayDate { get; set; }
    }
}
