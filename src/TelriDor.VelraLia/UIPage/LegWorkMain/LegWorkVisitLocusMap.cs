/*
 * Serves the visit track map page. Initialize sets an empty starting state, and the
 * GetSignDataList web method returns one employee's visits for one day as JSON. Each call builds a
 * WebResResult whose errorcode stays 1 unless the query succeeds, so the page can tell a failure
 * apart from a day with no visits.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System;
using System.Data;

namespace TelriDor.VelraLia.UIPage.LegWorkMain
{
    /// <summary>
    /// 巡店轨迹地图.
    /// </summary>
    public class LegWorkVisitLocusMap : ReportBaseController<LegWorkVisitLocusMapPageParam>
    {

        public override void Initialize()
        {
            base.Initialize();
            // These placeholder values show zero visits and today's date until the page asks for
            // data.
            Context["total"] = "巡店次数 0";
            Context["data"] = new DataTable();
            Context["date"] = DateTime.Now.ToString("yyyy-MM-dd");
        }

        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            return new TelriDor.Web.Core.Pages.ReportPageInfo { PageID = IdentityID() };
        }

        public override string IdentityID()
        {
            return "LIMIT_WLT_LEGWORKVISITLOCUSMAP_SEARCH";
        }

        /// <summary>
        /// 获取外勤坐标数据
        /// </summary>
        /// <returns>返回数据</returns>
        [WebMethod]
        public string GetSignDataList(LegWorkVisitLocusMapPageParam data)
        {
            // ErrorCode starts at 1 and is set to 0 only after the script has run successfully.
            var result = new TelriDor.VelraLia.UIPage.Other.WebResResult();
            result.ErrorCode = 1;

            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var queryParams = new
                    {
                        Date = data.Date,
                        EID = data.EID
                    };
                    // Sign records are numbered by sign-in time into #result, and the script then
                    // returns the row count followed by the rows in that order. The date must lie
                    // between the sign-in and sign-out dates, both cut to yyyy-mm-dd by style 120,
                    // so a visit that spans midnight shows on both days. A record with no sign-out
                    // time does not match. Coordinates come from the sign-in detail (SignType 1)
                    // in BD-09 mode, and the LEFT JOINs keep visits that have no coordinates or
                    // department. Time shows arrival and departure as HH:MM plus the stay minutes,
                    // for example 09:05, 09:40 and 35.
                    var strsql = string.Format(@"    SELECT ROW_NUMBER()OVER(ORDER BY WML.SignTime) ID,WML.BillID,WML.BID,B.FullName BFullName,WML.SignAddress,
                                                            '到店 '+CAST(CONVERT(VARCHAR(5),CAST(ISNULL(WML.SignTime,'') AS DATETIME),24) AS VARCHAR(10))+' ～ 离店 '+CAST(CONVERT(VARCHAR(5),CAST(ISNULL(WML.SignOutTime,'') AS DATETIME),24) AS VARCHAR(10))+' 用时'+CAST(ISNULL(WML.StayTime,'') AS VARCHAR(20))+'分钟' Time,
                                                            WMLD.Longitude,WMLD.Latitude
                                                        INTO #result	
                                                        FROM Wlt_Main_LocationData WML
                                                        LEFT JOIN dbo.Wlt_Main_LocationDetail WMLD ON WMLD.BillID = WML.BillID AND WMLD.SignType=1 AND WMLD.RALVORIAMode='BD-09'
                                                        LEFT JOIN dbo.Bas_BType B ON B.BID = WML.BID AND B.deleted='0'
                                                        WHERE WML.LoginID=@EID AND @Date BETWEEN CONVERT(VARCHAR(10),WML.SignTime,120) AND CONVERT(VARCHAR(10),WML.SignOutTime,120)
                                                        SELECT COUNT(*) FROM #result;
                                                        SELECT ID, BillID, BID, BFullName, SignAddress, Time, Longitude, Latitude 
                                                        FROM #result
                                                        ORDER BY ID; ");

                    // With CommandType.Text the script runs as one batch: table 0 holds the count
                    // and table 1 holds the rows.
                    var lo_Table = db.ExecuteProcedureEx(strsql, queryParams, null, null, CommandType.Text, true);
                    result.ErrorCode = 0;
                    result.Total = (int)lo_Table[0].Rows[0][0];
                    result.Data = lo_Table[1];
                    return JsonConvert.SerializeObject(result);
                }
            }
            catch (Exception ex)
            {
                // The message goes to error, data carries a fixed failure text and errorcode
                // remains 1.
                result.Error = ex.Message;
                result.Data = "获取数据失败!";
                return JsonConvert.SerializeObject(result);
            }
        }
    }

    /// <summary>
    /// 巡店轨迹地图页面参数.
    /// </summary>
    [Serializable]
    public class LegWorkVisitLocusMapPageParam : PageBaseParams
    {
        /// <summary>
        /// 日期
        /// </summary>
        public string Date { get; set; }
        /// <summary>
        /// 设置人员
        /// </summary>
        public string EID { get; set; } = "";
    }

}
