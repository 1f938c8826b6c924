/*
 * Loads the login time settings of the employees in EIDs and fills in display defaults. Query
 * sends the ids as one comma-separated string to a SQL filter and left-joins each login user to
 * its employee and its time-set rows. For each row it fills empty weekday flags with "1" and empty
 * start and end times with 00:00 and 23:59. It then parses the times into DateTime columns and
 * builds two display strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using System.Linq;
using Galbenia.Web.Ajax;
using System.Web.SessionState;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using JalviTec.Standard;
using TelriDor.Web.Logger;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    [Serializable]
    public class UserLoginTimeBaseDataProvider : MemoryDataProviderBase<UserLoginTimeBasePageParams>
    {
        public UserLoginTimeBaseDataProvider(UserLoginTimeBasePageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, false)
        {
        }

        /// <summary>
        /// Replaces queryParams, which Query reads, so the next query uses the new EIDs.
        /// </summary>
        public override void SetQueryParams(UserLoginTimeBasePageParams argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();

            // EIDs [3, 7] become "3,7"; string.Join throws if EIDs is null.
            parameters.Add("@eids", string.Join(",", this.queryParams.EIDs));

            using (var dbContext = DbContextFactory.Create())
            {
                // Because the time-set join is a left join, users with no time-set row still
                // appear, with null time columns. Rows whose employee is missing are dropped by
                // the e.deleted filter.
                DataTable dt = dbContext.QueryDataTable(@" SELECT Lo.EID AS EID,E.Typeid AS Etypeid,L._ID ,
                               L.StartTime ,
                               L.EndTime ,
                               L.Mon ,
                               L.Tue ,
                               L.Wed ,
                               L.Thu ,
                               L.Fri ,
                               L.Sat ,
                               L.Sun ,
                               L.StartDate ,
                               L.EndDate ,
                               L.Etype,E.UserCode,E.FullName 
                FROM dbo.Sys_Loginuser Lo
                LEFT JOIN dbo.Bas_Employee E On Lo.EID = E.EID
                LEFT JOIN dbo.Sys_LoginUserTimeSet L ON Lo.EID = L.EID
                WHERE e.deleted = 0
                AND E.EID in (select a from dbo.f_split(@eids,','))
                AND Lo.isErp = 1", parameters);
                // The four derived columns are added after the query and filled in the loop below.
                dt.Columns.Add("allowTimeSpan", typeof(String));
                dt.Columns.Add("denyTimeSpan", typeof(String));
                dt.Columns.Add("starttimedate", typeof(DateTime));
                dt.Columns.Add("endtimedate", typeof(DateTime));
                for (var y = 0; y < dt.Rows.Count; y++)
                {
                    // DataTable column lookup ignores case, so "mon" finds Mon. A null value's
                    // ToString() gives "", so users without settings get every day enabled.
                    if (dt.Rows[y]["mon"].ToString() == string.Empty)
                    {
                        dt.Rows[y]["mon"] = "1";
                    }
                    if (dt.Rows[y]["tue"].ToString() == string.Empty)
                    {
                        dt.Rows[y]["tue"] = "1";
                    }
                    if (dt.Rows[y]["wed"].ToString() == string.Empty)
                    {
                        dt.Rows[y]["wed"] = "1";
                    }
                    if (dt.Rows[y]["thu"].ToString() == string.Empty)
                    {
                        dt.Rows[y]["thu"] = "1";
                    }
                    if (dt.Rows[y]["fri"].ToString() == string.Empty)
                    {
                        dt.Rows[y]["fri"] = "1";
                    }
                    if (dt.Rows[y]["sat"].ToString() == string.Empty)
                    {
                        dt.Rows[y]["sat"] = "1";
                    }
                    if (dt.Rows[y]["sun"].ToString() == string.Empty)
                    {
                        dt.Rows[y]["sun"] = "1";
                    }
                    if (dt.Rows[y]["starttime"] == null)
                    {
                        dt.Rows[y]["starttime"] = string.Empty;
                    }
                    if (dt.Rows[y]["endtime"] == null)
                    {
                        dt.Rows[y]["endtime"] = string.Empty;
                    }

                    // Empty times default to the whole day, "00:00" to "23:59".
                    dt.Rows[y]["starttime"] = dt.Rows[y]["starttime"].ToString().Length == 0 ? "00:00" : dt.Rows[y]["starttime"].ToString();
                    dt.Rows[y]["endtime"] = dt.Rows[y]["endtime"].ToString().Length == 0 ? "23:59" : dt.Rows[y]["endtime"].ToString();

                    // ParseExact needs exactly two-digit hours and minutes; "08:30" gives today's
                    // date at 08:30, while "8:30" or a value with seconds throws and fails the
                    // whole query.
                    dt.Rows[y]["starttimedate"] = DateTime.ParseExact(dt.Rows[y]["starttime"].ToString(), "HH:mm", System.Globalization.CultureInfo.CurrentCulture);
                    dt.Rows[y]["endtimedate"] = DateTime.ParseExact(dt.Rows[y]["endtime"].ToString(), "HH:mm", System.Globalization.CultureInfo.CurrentCulture);
                    // For example, "08:30到18:00".
                    dt.Rows[y]["allowTimeSpan"] = string.Format("{0}到{1}", dt.Rows[y]["starttime"], dt.Rows[y]["endtime"]);
                    // Null dates format as empty, so a user with no time-set row gets just "到".
                    dt.Rows[y]["denyTimeSpan"] = string.Format("{0}到{1}", dt.Rows[y]["startdate"], dt.Rows[y]["enddate"]);
                }
                return dt;
            }
        }
    }
    [Serializable]
    public class UserLoginTimeBasePageParams : PageBaseParams
    {
        /// <summary>
        /// Employee ids to load; Query joins them into one comma-separated string.
        /// </summary>
        public List<int> EIDs { get; set; }
    }
}
