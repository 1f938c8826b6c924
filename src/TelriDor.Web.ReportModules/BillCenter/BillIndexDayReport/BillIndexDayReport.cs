/*
 * Sets up the daily bill-count report page. Initialize fills Context with default dates, the bill
 * type list, a data provider built from pageParams and a serial-column flag. The WebMethod
 * GetLoadUrl returns the load URL for a bill type on client request.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using System;

namespace TelriDor.Web.ReportModules.BillCenter.BillIndexDayReport
{
    /// <summary>
    /// 单据计数统计
    /// </summary>
    public class BillIndexDayReport : ParamsPagerController<BillIndexDayReportPageParam>
    {
        /// <summary>
        /// 初始化页面
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Context["sysCount"] = 5;

            //初始化值
            Context["startdate"] = DateTime.Now.ToString("yyyy-MM-dd");
            // Start and end both default to the current date, so the first query covers a single
            // day.
            Context["enddate"] = DateTime.Now.ToString("yyyy-MM-dd");

            // 注册列表数据源
            Context["BillIndexDayReportCxDataSource"] = new BillIndexDayReportDataProvider(pageParams);

            //单据类型
            Context["billTypes"] = BaseModules.Utils.ApplicationUtil.GetBillTypeList();

            var en = Config.ApplicationSetting.GetEdition();
            // This is true only for editions "2", "5" or "8"; any other value, null included,
            // hides serials.
            Context["ShowSerial"] = en == "2" || en == "5" || en == "8" ? true : false;

        }

        #region 基本动作

        /// <summary>
        /// 根据单据类型获取 
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            
            // The bill type is passed unchanged to SelectorUtilsService.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion
    }
}
