/*
 * Pre-fills a date-range picker for a logged-in user. Initialize runs the base setup, then
 * BindData, which writes UserConfigSetting.MothFirstDay and NowDate into the page Context as
 * startdate and enddate.
 */
using System.Transactions;
using System.Web;


using Galbenia.Web.Script;

using Galbenia.Web;

using TelriDor.Web.Core;
using Galbenia.Web.Ajax;
using NPOI.HSSF.Record;
using NPOI.XSSF.UserModel;
using NPOI.SS.Formula.Functions;
using Newtonsoft.Json;
using TelriDor.Repository;


namespace TelriDor.Web.BasicConfigModules.Base.Btype
{
    /// <summary>
    /// 功能：日期范围选择页面
    /// </summary>
    [NeedLogin]
    public class BtypeGetDateRange : Page
    {
        

        public override void Initialize()
        {
            base.Initialize();

            // Called after base.Initialize so the defaults land in the prepared Context.
            BindData();
        }
        /// <summary>
        /// 初始化页面数据
        /// </summary>
        private void BindData()
        {
            
            base.Context["startdate"] = TelriDor.Web.Config.UserConfigSetting.MothFirstDay;
            base.Context["enddate"] = TelriDor.Web.Config.UserConfigSetting.NowDate;

            
        }

    }
}
