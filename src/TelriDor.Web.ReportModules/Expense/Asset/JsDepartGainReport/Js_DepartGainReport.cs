/*
 * Builds the department profit-and-loss report page in two modes chosen by pageParams.type: "0" is
 * the current-period report and any other value is a historical one. In current mode, Initialize
 * and GetPageInfo both fill a null stypeid and a zero SID from the user settings. They then take
 * the start date from the latest Sys_MonthProc row and read a second Sys_MonthProc row to set the
 * title. The range then runs from that start date to today, with level 1 and HideZero 0. In
 * historical mode, the caller's dates, level and HideZero are used as given and the title is a
 * fixed history label.
 */
using System;
using System.Data;

using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;

using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Expense.Asset.JsDepartGainReport
{
    public class Js_DepartGainReport : ReportBaseController<Js_DepartGainReportPageParam>
    {

        /// <summary>
        /// The data provider is created near the end, after pageParams has been adjusted, so it is
        /// given the defaulted ids, dates, level and HideZero.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            var type = pageParams.type.ToString();
            var period = Convert.ToString(pageParams.period);
            var title = string.Empty;
            var btnvisible = true;
            var obj = new HashObject();
            if (type == "0")//本期报告
            {
                // Explicit values from the request are kept; only a null stypeid or a SID of 0 is
                // replaced from the user settings.
                pageParams.stypeid = pageParams.stypeid == null ? UserInfoSetting.StypeID : pageParams.stypeid.ToString();
                pageParams.SID = pageParams.SID == 0 ? UserInfoSetting.SID : pageParams.SID;
                using (var sqlDb = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // The month-end lookup uses the user's SID, while the current-period row read
                    // below filters on pageParams.SID, which may have come from the request.
                    var monthEndInfo = GetMonthEndInfo(UserInfoSetting.SID, sqlDb);
                    // startdate is an empty string when no month-end row exists or its StartDate
                    // is null; otherwise it is formatted as yyyy-MM-dd, which drops the time part.
                    obj["startdate"] = monthEndInfo == null
                        ? string.Empty
                        : monthEndInfo["startdate"] == null
                            ? string.Empty
                            : Convert.ToDateTime(monthEndInfo["startdate"]).ToString("yyyy-MM-dd");

                    DataRow drmonth;
                    // With no period, the current-period row for the SID is read and the title
                    // defaults to the current-period label. With a period, the row is matched on
                    // period alone, without the SID filter, and the button is hidden.
                    if (string.IsNullOrEmpty(period))
                    {
                        period = "本期";
                        title = "本期";

                        SqlDbParameters query = new SqlDbParameters();
                        query.Add("@SID", pageParams.SID);

                        drmonth = sqlDb.ExecuteFirstRowSQL("select top 1 * from Sys_MonthProc where monthno='本期' and SID=@SID", query);
                    }
                    else
                    {
                        btnvisible = false;

                        SqlDbParameters periodQuery = new SqlDbParameters();
                        periodQuery.Add("@period", period);

                        drmonth = sqlDb.ExecuteFirstRowSQL("select  top 1  * from Sys_MonthProc where period=@period", periodQuery);
                    }


                    // A found row's monthno replaces the title. With no row, the title stays the
                    // default label in the no-period branch and stays empty in the period branch.
                    if (drmonth != null)
                    {
                        title = drmonth["monthno"].ToString();
                    }

                }
                this.Context["btnVisible"] = btnvisible;
                this.Context["title"] = title;
                // In current mode, the end date is today's server date whatever the request
                // carried.
                obj["enddate"] = DateTime.Now.ToString("yyyy-MM-dd");
                this.Context["startdate"] = obj["startdate"];
                this.Context["enddate"] = DateTime.Now.ToString("yyyy-MM-dd");

                // pageParams.startdate is rewritten from obj, so the provider gets the same start
                // date that the context shows.
                pageParams.startdate = Convert.ToDateTime(obj["startdate"]).ToString("yyyy-MM-dd");
                pageParams.enddate = DateTime.Now.ToString("yyyy-MM-dd");

                // Current mode resets level to 1 and HideZero to 0 in both the context object and
                // pageParams, overriding values sent with the request.
                obj["level"] = 1;
                obj["hidezero"] = 0;

                pageParams.HideZero = 0;
                pageParams.level = 1;

            }
            else
            {
                // Historical mode passes the request's dates, level and HideZero straight through
                // to the context.
                obj["startdate"] = pageParams.startdate;
                obj["enddate"] = pageParams.enddate;
                this.Context["startdate"] = pageParams.startdate;
                this.Context["enddate"] = pageParams.enddate;
                this.Context["title"] = "历史";
                this.Context["btnVisible"] = false;
                obj["level"] = pageParams.level;
                obj["hidezero"] = pageParams.HideZero;
            }
            // stypeid and sfullname in the context object come from the user's settings in both
            // modes, even when pageParams.stypeid was supplied.
            obj["stypeid"] = UserInfoSetting.StypeID;
            obj["sfullname"] = UserInfoSetting.SFullName;
            this.Context["obj"] = obj;
            this.Context["isT9"] = VersionInfo.IsS9Version();
            this.Context["type"] = type;
            this.Context["dtypeid"] = pageParams.dtypeid.AsEmptyIfNull();
            // With no dtypeid, the department shown is a fixed all-departments label; otherwise
            // dfullname is used.
            this.Context["dfullname"] = pageParams.dtypeid == null ? "所辖部门" : pageParams.dfullname.ToString();
            this.Context["list"] = new Js_DepartGainReportDataProvider(this.pageParams);
            this.Context["LIMIT_PRINT"] = LimitSetting.LIMIT_DEPARTMENT_GAHTERING_PAY_PRINT;
            this.Context["LIMIT_EXPORT"] = LimitSetting.LIMIT_DEPARTMENT_GAHTERING_PAY_EXPORT;
            // The LabelStyle class name is set only in current mode.
            this.Context["LabelStyle"] = type == "0" ? "LabelStyle" : "";
            this.Context["DefaultRowCount"] = Settings.DefaultRowCount;

        }


        /// <summary>
        /// Selects the Sys_MonthProc row with the highest Period, returning StartDate, the period
        /// as thisperiod, and pEndDate, the day before StartDate. When StypeIndependentOpen is on,
        /// both the maximum and the row are limited to the given SID. Callers check the result for
        /// null.
        /// </summary>
        private IHashObject GetMonthEndInfo(int sid, IDbContext dbContext)
        {
            var ifStypeIndependentOpen = UserConfigSetting.StypeIndependentOpen;
            if (!ifStypeIndependentOpen)
            {
                return dbContext.SelectFirstRow("SELECT top 1 StartDate,period as thisperiod, DATEADD(dd, -1, StartDate) AS pEndDate " +
                                                "FROM Sys_MonthProc WHERE Period = ( SELECT MAX(Period) FROM Sys_MonthProc)", null, dbContext.Transaction);
            }
            else
            {
                return dbContext.SelectFirstRow("SELECT top 1 StartDate,period as thisperiod, DATEADD(dd, -1, StartDate) AS pEndDate " +
                                                "FROM Sys_MonthProc WHERE Period = ( SELECT MAX(Period) " +
                                                "FROM Sys_MonthProc WHERE SID=" + sid + ") AND SID=" + sid ?? "", null, dbContext.Transaction);
            }
        }

        /// <summary>
        /// Repeats Initialize's title logic so the page title agrees with the context: current mode
        /// uses the found row's monthno or the current-period default, and historical mode uses the
        /// history label. The result is formatted into the department profit-and-loss title. It
        /// also applies the same stypeid and SID defaults to pageParams.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            var type = pageParams.type.ToString();
            var period = Convert.ToString(pageParams.period);

            var title = string.Empty;
            var obj = new HashObject();

            if (type == "0")//本期报告
            {
                pageParams.stypeid = pageParams.stypeid == null ? UserInfoSetting.StypeID : pageParams.stypeid.ToString();
                pageParams.SID = pageParams.SID == 0 ? UserInfoSetting.SID : pageParams.SID;
                using (var sqlDb = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var monthEndInfo = GetMonthEndInfo(UserInfoSetting.SID, sqlDb);
                    obj["startdate"] = monthEndInfo == null
                        ? string.Empty
                        : monthEndInfo["startdate"] == null
                            ? string.Empty
                            : Convert.ToDateTime(monthEndInfo["startdate"]).ToString("yyyy-MM-dd");

                    DataRow drmonth;
                    if (string.IsNullOrEmpty(period))
                    {
                        period = "本期";
                        title = "本期";

                        SqlDbParameters query = new SqlDbParameters();
                        query.Add("@SID", pageParams.SID);

                        drmonth = sqlDb.ExecuteFirstRowSQL("select top 1 * from Sys_MonthProc where monthno='本期' and SID=@SID", query);
                    }
                    else
                    {
                        SqlDbParameters periodQuery = new SqlDbParameters();
                        periodQuery.Add("@period", period);

                        drmonth = sqlDb.ExecuteFirstRowSQL("select  top 1  * from Sys_MonthProc where period=@period", periodQuery);
                    }

                    if (drmonth != null)
                    {
                        title = drmonth["monthno"].ToString();
                    }
                }
            }
            else
            {
                title = "历史";
            }

            return new ReportPageInfo
            {
                PageID = "LIMIT_DEPARTMENT_GAHTERING_PAY_SEARCH",
                PageTitle = string.Format("{0}部门损益表", title),
            };
        }
    }
}
