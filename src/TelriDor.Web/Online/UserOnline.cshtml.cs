/*
 * Builds the data for an online-user page. It calls the online manager's cleanup, then fetches its
 * user list. For each entry it looks up the tenant in the master account list and then the
 * employee in that tenant's own database. The LoginMode setting becomes a flag in Context, and the
 * finished table is stored in Context for the view.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.RealTime;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using QRCoder;
using System;
using System.Data;
namespace TelriDor.Web.Online
{
    public class UserOnline : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var onlinemanager = Resolve<IOnlineUserManager>();
            // The cleanup runs before GetAllErpUser, so the list is read only after it finishes.
            onlinemanager.ClearAllExpiringUser();
            var OnlineUsers = onlinemanager.GetAllErpUser(0L, true);
            var dt = new DataTable();

            dt.Columns.Add(new DataColumn("sessionid"));
            dt.Columns.Add(new DataColumn("tenantid"));
            dt.Columns.Add(new DataColumn("userid"));
            dt.Columns.Add(new DataColumn("usercode"));
            dt.Columns.Add(new DataColumn("username"));
            dt.Columns.Add(new DataColumn("moblie"));
            dt.Columns.Add(new DataColumn("aname"));
            dt.Columns.Add(new DataColumn("actived"));
            // One master connection serves the setting query and every per-user lookup, and each
            // query passes its Transaction.
            using (var dbGrasp = this.IocResolver.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                var settingstr = "SELECT ConfigValue,ConfigKey FROM FMD_SysConfig WHERE ConfigKey = 'LoginMode'";
                var rslt = dbGrasp.QueryFirstOrDefault(settingstr, dbGrasp.Transaction);
                bool renlogin = false ;
                if (rslt != null)
                {
                    // A ConfigValue of "1" gives false and any other value gives true; if no
                    // LoginMode row exists, renlogin stays false.
                    renlogin = rslt.ConfigValue == "1" ? false : true;
                }
                this.Context["rbRenLogin"] = renlogin;



                // Every online entry adds a row, even when the tenant or employee lookup finds
                // nothing; those text columns then hold empty strings.
                foreach (var item in OnlineUsers)
                {

                    var sqlacc = "SELECT dbname,aname,actived FROM FMD_AccountList where id=@tenantID";
                    var dbAcc = new SqlDbParameters();
                    dbAcc.Add("@tenantID", item.TenantId);
                    var row = dbGrasp.QueryFirstOrDefault(sqlacc, dbAcc, dbGrasp.Transaction);
                    var usercode = "";
                    var fullname = "";
                    var mobilephone = "";
                    string aname = "";
                    string dbname = "";
                    string actived = "";
                    if (row != null)
                    {
                        aname = row.aname;
                        dbname = row.dbname;
                        var actived1 = row.actived;
                        // Any value other than 1 leaves actived as an empty string.
                        if (actived1 == 1)
                        {
                            actived = "激活";
                        }
                        // Doubling "]" keeps the tenant's database name inside its square
                        // brackets; for example, a]b becomes [a]]b].
                        var safeDbName = dbname?.Replace("]", "]]");
                        // The database name cannot be passed as a parameter, so it is spliced into
                        // the text, while the employee id stays parameterised as @eid.
                        var sql = $"select a.usercode, a.fullname,b.mob FROM [{safeDbName}].dbo.Bas_Employee a inner join[{safeDbName}].dbo.Bas_Employee_Assist b on a.EID = b.EID where a.eid = @eid";
                        var db = new SqlDbParameters();
                        db.Add("@eid", item.UserId);
                        var rtn = dbGrasp.QueryFirstOrDefault(sql, db, dbGrasp.Transaction);
                        if (rtn != null)
                        {
                            usercode = rtn.usercode;
                            fullname = rtn.fullname;
                            mobilephone = rtn.mob;

                        }
                    }
                    DataRow ndr = dt.NewRow();
                    ndr["sessionid"] = item.SessionID;
                    ndr["tenantid"] = item.TenantId;
                    ndr["userid"] = item.UserId;

                    ndr["usercode"] = usercode;
                    ndr["username"] = fullname;
                    ndr["moblie"] = mobilephone;
                    ndr["aname"] = aname;
                    ndr["actived"] = actived;
                    dt.Rows.Add(ndr);

                }
            }


            // The view reads the rows under the "onlineUser" key, using the column names defined
            // above.
            this.Context["onlineUser"] = dt;

        }




    }
}
