/*
 * Lists the ERP users currently online for the session's company and lets an operator force
 * selected users offline. Initialize reads the LoginMode row from FMD_SysConfig to set a page
 * flag, then gives the page a getDataSource under "onlineUser". getDataSource.Query calls
 * ClearAllExpiringUser on the online user manager before reading the online users, then builds one
 * table row per user from FMD_AccountList and from that account's own database. doDownOnline
 * passes each selected user to the manager and writes an FMD_OperateLog row, stamped with the
 * client address from GetIP, for each user the manager accepts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.FrameWorks.RealTime;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using System.Text.RegularExpressions;
using Galbenia.Dependency;
using System.Web;

namespace TelriDor.Web.OpManage.SystemRelated.SetUserOnline
{
    [IsLogin(WebSysType.Default)]
    public partial class SetUserOnline: ParamsPagerController
    {
        public override void Initialize()
        {
            base.Initialize();
            using (IDbContext db = IocResolver.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                string sql = @"SELECT ConfigValue,ConfigKey FROM FMD_SysConfig WHERE ConfigKey = 'LoginMode'";
                // QueryFirstOrDefault yields null when no LoginMode row exists, and then
                // rbRenLogin is not set at all.
                dynamic data= db.QueryFirstOrDefault(sql, transaction: db.Transaction);
                if (data != null)
                {
                    var Enable = false;
                    // Only the exact string "1" counts as enabled, so rbRenLogin holds the
                    // inverse: "1" gives false, while "0", null or any other value gives true.
                    if (data.ConfigValue != null && data.ConfigValue == "1")
                    {
                        Enable = true;
                    }
                    this.Context["rbRenLogin"] = !Enable;
                }
            }
            // The data source keeps pageParams; no rows are built until Query runs.
            this.Context["onlineUser"] = new getDataSource(this.pageParams);//自定义数据源



        }

        /// <summary>
        /// Returns true even when some or all AddDownOnline calls fail; a failure only means no log
        /// row for that user.
        /// </summary>
        [WebMethod]
        public bool doDownOnline(List<UserOlineOperate> userolineList)
        {
            var onlineUserManager = this.Resolve<IOnlineUserManager>();
            using (IDbContext db = IocResolver.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                foreach (var item in userolineList)
                {
                    string OperateTime;
                    // OperateTime comes from the manager and is written unchanged into the log
                    // row.
                    var result = onlineUserManager.AddDownOnline(SessionManager.CompanyID, item.tenantid, item.EID, out OperateTime);
                    if (result)
                    {
                        SqlDbParameters dbpara = new SqlDbParameters();
                        dbpara.Add("@AccountID", item.tenantid);
                        dbpara.Add("@eid", item.EID);
                        dbpara.Add("@eusercode", item.EUserCode);
                        dbpara.Add("@efullname", item.EFullName);
                        dbpara.Add("@OperateTime", OperateTime);
                        dbpara.Add("@CompanyID", SessionManager.CompanyID);
                        dbpara.Add("@OperateIP", GetIP());

                        string upSql = @"INSERT INTO FMD_OperateLog
                           ([AccountID],[eid],[OperateTime],[CompanyID],[OperateIP],[EUserCode],[EFullName])
                            Values(@AccountID,@eid,@OperateTime,@CompanyID,@OperateIP,@eusercode,@efullname)";
                        db.Execute(upSql, dbpara, db.Transaction);
                    }

                }
            }
            return true;
        }
        /// <summary>
        /// Tries X-Forwarded-For, then REMOTE_ADDR, then UserHostAddress, and keeps the first
        /// non-empty value. Returns an empty string without an HttpContext or request.
        /// </summary>
        private string GetIP()
        {
            if (HttpContext.Current == null)
                return string.Empty;

            var request = HttpContext.Current.Request;
            if (request == null)
                return string.Empty;

            var ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (string.IsNullOrEmpty(ip))
                ip = request.ServerVariables["REMOTE_ADDR"];

            if (string.IsNullOrEmpty(ip))
                ip = request.UserHostAddress;

            // Matches one dotted IPv4 address whose four parts are each 0 to 255.
            var regex = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            var flag = !string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, regex);
            if (flag == true)
            {
                return ip;
            }

            return "127.0.0.1";
        }

        [Serializable]
        public class getDataSource : MemoryDataProviderBase<FxHashBaseParams>
        {

            public override void SetQueryParams(FxHashBaseParams argument)
            {
                this.queryParams = argument;
            }

            public getDataSource(FxHashBaseParams queryParams)
                : base(ConnectionUtils.GetFxMasterDBConnection(), queryParams, false)
            {

            }
            /// <summary>
            /// Issues one FMD_AccountList lookup per online user, plus two queries against that
            /// account's database when the account exists.
            /// </summary>
            protected override DataTable Query()
            {
                var onlineUserManager = IocInstance.Resolve<IOnlineUserManager>("");
                onlineUserManager.ClearAllExpiringUser();
                var vid = SessionManager.CompanyID;
                var onlineUsers = onlineUserManager.GetAllErpUser(vid, true);
                DataTable table = new DataTable();
                // The row assignments below use these exact column names, including "moblie" and
                // "prodcutclassify", so a rename must change both places.
                table.Columns.Add(new DataColumn("sessionid"));
                table.Columns.Add(new DataColumn("tenantid"));
                table.Columns.Add(new DataColumn("userid"));
                table.Columns.Add(new DataColumn("usercode"));
                table.Columns.Add(new DataColumn("username"));
                table.Columns.Add(new DataColumn("moblie"));
                table.Columns.Add(new DataColumn("aname"));
                table.Columns.Add(new DataColumn("acode"));
                table.Columns.Add(new DataColumn("dbname"));
                table.Columns.Add(new DataColumn("actived"));
                table.Columns.Add(new DataColumn("prodcutclassify"));
                using (IDbContext dbContext = this.DbContextFactory.CreateFxMaster())
                {
                    foreach (var item in onlineUsers)
                    {
                        string dbSql = "SELECT dbname,aname,acode,actived FROM FMD_AccountList where ID=@TenantId";
                        SqlDbParameters dbpara = new SqlDbParameters();
                        dbpara.Add("@TenantId", item.TenantId);
                        var d = dbContext.QueryFirstOrDefault(dbSql, dbpara, dbContext.Transaction);
                        var usercode = "";
                        var username = "";
                        var mobile = "";
                        var dbname = "";
                        var aname = "";
                        var acode = "";
                        var actived = "";
                        var prodcutclassify = "";
                        // With no matching account row, the user still gets a row, with every
                        // looked-up field left as an empty string.
                        if (d != null)
                        {
                            aname = d.aname;
                            dbname = d.dbname;
                            acode = d.acode;
                            // An actived value of 1 shows as "激活" (activated); any other value
                            // shows as empty.
                            actived = d.actived ==1? "激活" : "";
                            // Doubling "]" keeps the name inside the square-bracket quoting of the
                            // queries below. For example, "a]b" becomes [a]]b].
                            var safeDbName = (dbname ?? "").Replace("]", "]]");
                            // Looks up the employee by EID in the account's own database. The
                            // inner join means an employee with no Bas_Employee_Assist row returns
                            // nothing, which leaves code, name and mobile empty.
                            var employsql = String.Format(@"select a.usercode, a.fullname,b.mob FROM [{0}].dbo.Bas_Employee a inner join[{0}].dbo.Bas_Employee_Assist b on a.EID = b.EID where a.eid = @eid ", safeDbName);
                            SqlDbParameters dbpara1 = new SqlDbParameters();
                            dbpara1.Add("@eid", item.UserId);
                            var e = dbContext.QueryFirstOrDefault(employsql, dbpara1, dbContext.Transaction);
                            if (e != null)
                            {
                                usercode = e.usercode;
                                username = e.fullname;
                                mobile = e.mob;
                               
                            }
                            var prosql = String.Format(@"SELECT subname,subvalue  FROM [{0}].dbo.sys_sysData where subName IN('prodcutclassify')", safeDbName);
                            var p = dbContext.QueryFirstOrDefault(prosql, dbpara1, dbContext.Transaction);
                            if (p != null)
                            {
                                // A subvalue of "0" means 基础版 (basic edition). Any other value
                                // means 生产制造版 (production manufacturing edition). With no matching
                                // row, the field stays empty.
                                prodcutclassify = p.subvalue == "0" ? "基础版" : "生产制造版";

                            }
                        }
                            // Session, tenant and user ids always come from the online user entry,
                            // whatever the lookups returned.
                            DataRow row = table.NewRow();
                            row["dbname"] = dbname;
                            row["aname"] = aname;
                            row["acode"] = acode;
                            row["prodcutclassify"] = prodcutclassify;
                            row["usercode"] = usercode;
                            row["username"] = username;
                            row["sessionid"] = item.SessionID;
                            row["tenantid"] = item.TenantId;
                            row["userid"] = item.UserId;
                            row["moblie"] = mobile;
                            row["actived"] = actived;
                            table.Rows.Add(row);
                        }
    }
                return table;
            }
        }
        /// <summary>
        /// Client payload for doDownOnline. tenantid and EID are passed to AddDownOnline, while
        /// EUserCode and EFullName are only copied into the log row.
        /// </summary>
        public class UserOlineOperate {
            public int tenantid { get; set; }
            public int  EID { get; set; }
            public string EUserCode { get; set; }
            public string EFullName { get; set; }
        }
    }
}
