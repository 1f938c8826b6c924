/*
 * Limits logins to a daily time window and to chosen weekdays, read from Sys_LoginUserTimeSet for
 * the eid. With no row there is no restriction. Otherwise the login passes only when the current
 * local time lies strictly inside the window and today's weekday flag is 1. Every other case
 * throws an EnCodeException with code USER_ERROR.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Logins.Validation
{
    public class TimeValidation :ILoginValidationBase
    {
        public void Excute(string connectionString, long eId, string userName, object obj = null)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connectionString))
            {
                var parms = new SqlDbParameters();
                parms.Add("@eid", eId);
                string sql = "select startTime,endTime,mon,tue,wed,thu,fri,sat,sun from Sys_LoginUserTimeSet where eid=@eid";
                var result = db.SelectFirstRow(sql, parms);
                if (result != null)
                {
                    // Now is reduced to its clock time, and Convert.ToDateTime puts that time on
                    // today's date. Stored time-of-day strings land on today too, so only clock
                    // times are compared.
                    var now = DateTime.Now.ToString("HH:mm:ss");
                    // Both bounds are strict, so a login at exactly the start or end time fails.
                    // Start must be earlier than end for any time to pass. For example, 08:00:00
                    // to 18:00:00 admits 09:30:00 but not 08:00:00.
                    if (DateTime.Compare(Convert.ToDateTime(result["starttime"]), Convert.ToDateTime(now)) < 0 &&
                        DateTime.Compare(Convert.ToDateTime(result["endtime"]), Convert.ToDateTime(now)) > 0)
                    {
                        switch (DateTime.Now.DayOfWeek)
                        {
                            case DayOfWeek.Monday:
                                // The cast requires the day flag to be an int, and only the value
                                // 1 allows that day.
                                if ((int)result["mon"] == 1)
                                    return;
                                break;
                            case DayOfWeek.Tuesday:
                                if ((int)result["tue"] == 1)
                                    return;
                                break;
                            case DayOfWeek.Wednesday:
                                if ((int)result["wed"] == 1)
                                    return;
                                break;
                            case DayOfWeek.Thursday:
                                if ((int)result["thu"] == 1)
                                    return;
                                break;
                            case DayOfWeek.Friday:
                                if ((int)result["fri"] == 1)
                                    return;
                                break;
                            case DayOfWeek.Saturday:
                                if ((int)result["sat"] == 1)
                                    return;
                                break;
                            case DayOfWeek.Sunday:
                                if ((int)result["sun"] == 1)
                                    return;
                                break;
                            default:
                                break;
                        }
                    }

                    // Reached when the time is outside the window or today's flag is not 1.
                    throw new EnCodeException("USER_ERROR", string.Format("当前登录操作员不在登录时间范围内", userName));
                }
            }
        }
    }
}
