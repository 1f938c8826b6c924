/*
 * Drives a report page that shows one rep's store visits for a day on a map. Initialize seeds the
 * page context with an empty table, a zero count and today's date. GetSignDataList runs a
 * two-result SQL batch and serializes a WebResResult to JSON, returning the total and the rows on
 * success or an error message.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.VelraLia.UIPage.Other;
using Newtonsoft.Json;
using System;
using System.Data;

namespace TelriDor.VelraLia.UIPage.LegWorkMain
{
    public class ShowMap : ReportBaseController<ShowMapPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["total"] = "巡店次数 0";
            Context["data"] = new DataTable();
            // Uses the same yyyy-MM-dd text form that the query compares the Date parameter
            // against.
            Context["date"] = DateTime.Now.ToString("yyyy-MM-dd");
        }

        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            // PageID reuses IdentityID, so the page and its identity share one key.
            return new TelriDor.Web.Core.Pages.ReportPageInfo { PageID = IdentityID() };
        }

        public override string IdentityID()
        {
            return "LIMIT_WLT_SHOWMAP_SEARCH";
        }

        /// <summary>
        /// 获取覆盖点列表
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetSignDataList(ShowMapPageParam data)
        {
            WebResResult rs = new WebResResult();
            // Stays 1 unless both result sets are read without an exception, so the catch path
            // reports failure with code 1.
            rs.ErrorCode = 1;

            try
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    // EID and Date are passed as bound parameters, not spliced into the SQL text.
                    var param = new { EID = data.EID, Date = data.Date };
                    // Visits are numbered by sign-in time into #result, and a visit matches when
                    // Date falls within its sign-in to sign-out day range. Style 120 cut to 10
                    // characters keeps only the date part, and style 24 cut to 5 keeps HH:mm for
                    // the arrive/leave text. The batch returns the count and then the rows.
                    var sql = $@"    SELECT ROW_NUMBER()OVER(ORDER BY WML.SignTime) ID,WML.BillID,WML.BID,B.FullName BFullName,WML.SignAddress,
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
                                                        ORDER BY ID; ";
                    var multi = context.ExecuteProcedureEx(sql, param, null, null, CommandType.Text, true);

                    rs.ErrorCode = 0;
                    // multi holds the batch's result sets in order, the count first and the rows
                    // second. COUNT(*) yields int, so the direct cast holds.
                    rs.Total = (int)multi[0].Rows[0][0];
                    rs.Data = multi[1];

                    return JsonConvert.SerializeObject(rs);
                }
            }
            catch (Exception e)
            {
                // On failure the exception message goes to Error, and Data is replaced by a fixed
                // failure string.
                rs.Error = e.Message;
                rs.Data = "获取数据失败!";
                return JsonConvert.SerializeObject(rs);
            }
        }
    }

    [Serializable]
    public class ShowMapPageParam : PageBaseParams
    {
        /// <summary>
        /// Expected as yyyy-MM-dd text to match the date-only strings the query builds.
        /// </summary>
        public string Date { get; set; }
        public string EID { get; set; } = ""; //业代id
    }
}
