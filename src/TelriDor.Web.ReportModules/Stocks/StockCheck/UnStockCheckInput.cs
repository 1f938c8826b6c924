/*
 * Condition page for the unchecked-goods query. Initialize sets both the start and end dates to
 * today as yyyy-MM-dd text. It passes the goodstype page parameter through as text. It shows the
 * batch-attribute option only when serial management and serial selection for stock checks are
 * both enabled.
 */
using System;
using System.Globalization;
using Galbenia.Web.Script;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Stocks.StockCheck
{
    /// <summary>
    /// 条件页面对应的对象
    /// </summary>
    public class UnStockCheckInput : Page
    {

        public override void Initialize()
        {
            base.Initialize();
            Context["startDate"] = GetCruDate();
            Context["endDate"] = GetCruDate();

            //设置是否显示批次属性
            var goodstype = false;
            // The raw goodstype parameter is passed through as text, independent of the visibility
            // flag computed below.
            Context["goodstype"] = pageParams["goodstype"].ToString();
            if (UserConfigSetting.mngSerial && UserConfigSetting.SerialSelstockCheck)
            {
                goodstype = true;
            }
            Context["goodstypevisvisible"] = goodstype;
            
        }

        /// <summary>
        /// 处理日期格式
        /// </summary>
        /// <returns></returns>
        private string GetCruDate()
        {
            // Invariant culture keeps the digits and separators the same whatever culture the
            // server runs under.
            return DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        }


    }
}
