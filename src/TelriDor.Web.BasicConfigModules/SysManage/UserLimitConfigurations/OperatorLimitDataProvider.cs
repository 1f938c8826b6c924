/*
 * Supplies the operator login-permission list. Query runs Web_LoginUserList with the search flag
 * and id from queryParams, then rewrites blank restriction columns in each row into display text.
 * Blank IP, MAC and mobile-device columns read "any". The time-window and weekday columns show
 * "any time" or "any date" when unrestricted, and "login restricted" when a window exists but no
 * weekday does. Rows are then filtered by the current user: non-admins lose the "00001" row and
 * their own row, and admins lose the "00001" row unless ContainAdmin is set. SetQueryParams must
 * run before Query, since queryParams is its only input.
 */
using Galbenia.Web.Script;

using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    /// <summary>
    /// 操作员登录权限管理Data Provider
    /// </summary>
    [Serializable]
    public class OperatorLimitDataProvider : MemoryDataProviderBase<OperatorLimitPageParam>
    {
        public OperatorLimitDataProvider(OperatorLimitPageParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param)
        {

        }

        public override void SetQueryParams(OperatorLimitPageParam argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            var p = new SqlDbParameters();
            p.Add("searchFlag", queryParams.searchFlag);
            p.Add("ID", queryParams.Id);
     
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                DataTable dt = db.QueryDataTable("Web_LoginUserList", p, commandType: CommandType.StoredProcedure);
                foreach (DataRow row in dt.Rows)
                {

                    if (string.IsNullOrWhiteSpace(row["ipaddr"].ToString()))
                    {
                        row["ipaddr"] = "任意IP地址";
                    }
                    if (string.IsNullOrWhiteSpace(row["macaddress"].ToString()))
                    {
                        row["macaddress"] = "任意MAC地址";
                    }
                    if (string.IsNullOrWhiteSpace(row["appmacaddress"].ToString()))
                    {
                        row["appmacaddress"] = "任意移动设备";
                    }
                    // A blank time window means no time restriction at all, so the weekday column
                    // is overwritten as well, whatever it holds.
                    if (string.IsNullOrWhiteSpace(row["timequantum"].ToString()))
                    {
                        row["timequantum"] = "任意时间";
                        row["logintimestr"] = "任意日期";
                    }
                    else
                    {
                        // A window covering the whole day, exactly "00:00-23:59", is shown as any
                        // time.
                        if (row["timequantum"].ToString() == "00:00-23:59")
                        {
                            row["timequantum"] = "任意时间";
                        }
                        // Only all seven weekdays, each followed by ';', in exactly this order
                        // count as any date. Any other order or spacing is shown as stored.
                        if (row["logintimestr"].ToString() == "星期一;星期二;星期三;星期四;星期五;星期六;星期天;")
                        {
                            row["logintimestr"] = "任意日期";
                        }
                        else if (string.IsNullOrWhiteSpace(row["logintimestr"].ToString()))
                        {
                            // A time window with an empty weekday list is shown as login
                            // restricted.
                            row["logintimestr"] = "限制登录";
                        }
                    }


                }
                DataRow AdminRow = null;
                DataRow TemlpRow = null;
                // Matching rows are found first and removed after the loop, so the indexes being
                // scanned do not shift. If several rows match, only the last of each kind is
                // removed.
                if (!UserInfoSetting.IsAdmin)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dt.Rows[i]["etypeid"].ToString() == "00001")
                        {
                            AdminRow = dt.Rows[i];
                        }
                        else if (dt.Rows[i]["etypeid"].ToString() == UserInfoSetting.UserTypeID)
                        {
                            TemlpRow = dt.Rows[i];
                        }
                    }
                    if (AdminRow != null)
                    {
                        dt.Rows.Remove(AdminRow);
                    }
                    if (TemlpRow != null)
                    {
                        dt.Rows.Remove(TemlpRow);
                    }
                }
                else if (UserInfoSetting.IsAdmin && !queryParams.ContainAdmin)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dt.Rows[i]["etypeid"].ToString() == "00001")
                        {
                            AdminRow = dt.Rows[i];
                        }
                    }
                    if (AdminRow != null)
                    {
                        dt.Rows.Remove(AdminRow);
                    }
                }

                return dt;
            }

        }
    }
}
