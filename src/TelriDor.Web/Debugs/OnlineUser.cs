/*
 * Builds an administrator debug page that lists online tenants and, on request, the users
 * connected to one tenant. Initialize takes the tenants from IOnlineUserManager and loads their
 * account rows from FMD_AccountList and their company rows from fmd_company on the master
 * database. It adds license data from DogSecuritySettings and writes one row per tenant into
 * Context["onlineTenant"], with the total user count in Context["allusercount"]. UserDetails, a
 * web method, re-reads a tenant's database name from the master account list and then joins each
 * online user's in-memory session fields with that tenant's bas_employee table. CompanyInfo and
 * TenantInfo are the row shapes the queries map onto, so their property names must match the SQL
 * column aliases.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Costing;
using TelriDor.Web.CommonModules.Print;
using TelriDor.Web.Config;
using TelriDor.Web.Debugs;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.RealTime;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using JalviTec.ORM;

namespace TelriDor.Web.Debugs
{
	/// <summary>
	/// 用户列表，管理员没退出会一直记录在这里面(只有管理员能访问这个页面,至于哪些是管理员不用管了,管理员默认有权限访问所有模块)
	/// </summary>
    
    public class OnlineUser:Page
    {
		public override void Initialize()
		{
			base.Initialize();
            // The manager is queried more than once below. The table rows come from a second
            // GetAllTenant call, so a tenant that is absent from the first call has no looked-up
            // names and falls back to empty objects.
            var allOnlineTenants = Resolve<IOnlineUserManager>();
            Context["allusercount"] = allOnlineTenants.GetAllUserCount();
            IDictionary<int, TenantInfo> dirTenantInfos = new Dictionary<int, TenantInfo>();
            IList<string> list = new List<string>();
            var onlineTenants = allOnlineTenants.GetAllTenant();
            IList<long> companyInfo = new List<long>();
            // Each online tenant becomes one SELECT, and the SELECTs are joined with UNION ALL so
            // that a single round trip fetches every account row. For example, tenants (id 1,
            // company 5) and (id 2, company 5) give two SELECT blocks and companyInfo [5, 5].
            foreach (var item in onlineTenants)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine(" SELECT ");
                builder.AppendLine("  id as tenantid,dbname,aname,companyid ");
                builder.AppendLine(string.Format(" FROM FMD_AccountList where id={0}  and companyid={1}", item.TenantId, item.CompanyID));
                list.Add(builder.ToString());
                companyInfo.Add(item.CompanyID);
            }
            // With no online tenants the list is empty and Join returns an empty string, so the
            // query is skipped and dirTenantInfos stays empty.
            var sql = string.Join(" UNION ALL ", list);
            if (!string.IsNullOrWhiteSpace(sql))
            {

                using (IDbContext db = Resolve<IDbContextFactory>().CreateFxMaster())
                {
                    // Each tenant id must come back once, because ToDictionary throws on a
                    // repeated TenantID key.
                    dirTenantInfos = db.Query<TenantInfo>(sql)
                         .ToList().ToDictionary(keyselector => keyselector.TenantID);
                }
            }
            // companyInfo can hold the same id more than once. "IN (5,5)" still returns that
            // company row only once, so the dictionary build is not affected.
            var dirCompany = getAllCompany(companyInfo);
            // When no company rows are found, one placeholder company keyed 0 is used instead.
            // Tenants with any other company id still fall back to an empty CompanyInfo in the
            // loop.
            if (dirCompany.Count() <= 0)
            {
                dirCompany = new Dictionary<long, CompanyInfo>();
                dirCompany.Add(0, new CompanyInfo() { CompanyID = 0, CompanyName = "示例企业", YunCID = "demo999999999" });
            }
            DataTable dataSource = new DataTable();
            dataSource.Columns.Add(new DataColumn("click"));
            dataSource.Columns.Add(new DataColumn("companyname"));
            dataSource.Columns.Add(new DataColumn("companyid"));
            dataSource.Columns.Add(new DataColumn("licensetype"));
            dataSource.Columns.Add(new DataColumn("allowerpusercount"));
            dataSource.Columns.Add(new DataColumn("erpcount"));
            dataSource.Columns.Add(new DataColumn("allowappusercount"));
            dataSource.Columns.Add(new DataColumn("appcount"));
            
            dataSource.Columns.Add(new DataColumn("tenantid"));
            dataSource.Columns.Add(new DataColumn("tenantname"));
            dataSource.Columns.Add(new DataColumn("dbname"));
            var tenants = allOnlineTenants.GetAllTenant();
            var dirUsers = allOnlineTenants.GetAllUserCount();
            foreach (var othInfo in tenants)
            {
                CompanyInfo founded;
                // Failed lookups fall back to empty objects, so every online tenant still gets a
                // row, with null names where no data was found.
                if (!dirCompany.TryGetValue(othInfo.CompanyID, out founded))
                {
                    founded = new CompanyInfo();
                }
                TenantInfo tenantInfo;
                if (!dirTenantInfos.TryGetValue(othInfo.TenantId, out tenantInfo))
                {
                    tenantInfo = new TenantInfo();
                }
                var tempDogInfos = GartaDor.SDK.DogSecuritySettings.DogInfoCache(othInfo.CompanyID);
                // Modules can be null, so an empty list stands in to keep the Where below from
                // failing.
                var dogProducts = tempDogInfos.Modules ?? new List<GartaDor.SDK.Entitys.DogInfo_ModulesWithProduct>();
                // The app user allowance is taken from the first module whose GoodsType is "WLT".
                // When there is none, allowappusercount is written as 0.
                var appdogproduct = dogProducts.Where(selector => selector.GoodsType=="WLT").FirstOrDefault();
                var licensetype = tempDogInfos.LicenseType;
                var allowUserCount = tempDogInfos.UserCount;
                var erpcount = othInfo.GetUserCount();
                DataRow row = dataSource.NewRow();
                row["click"] = "查看";
                row["companyname"] = founded.CompanyName;
                row["companyid"] = othInfo.CompanyID;
                // LicenseType 0 is shown as per-user concurrency control, and any other value is
                // shown as multi-terminal login allowed.
                row["licensetype"] = licensetype == 0 ? "用户并发控制" : "允许多终端登录";
                row["allowerpusercount"] = allowUserCount;
                // The ERP and app counts are keyed by founded.CompanyID. When the company lookup
                // failed, the empty CompanyInfo gives 0 here, not the tenant's own CompanyID.
                row["erpcount"] = allOnlineTenants.GetERPUserCount(founded.CompanyID);
                row["allowappusercount"] = appdogproduct != null ? appdogproduct.UserCount : 0;
                row["appcount"] = allOnlineTenants.GetAppUserCount(founded.CompanyID);
                row["tenantid"] = othInfo.TenantId;
                row["tenantname"] = tenantInfo.AName;
                row["dbname"] = tenantInfo.DBName;
                dataSource.Rows.Add(row);
            }

            Context["onlineTenant"] = dataSource;
        }
        /// <summary>
        /// Turns the company id list into an IN clause, for example [5, 7] gives "ID IN (5,7)", and
        /// maps the rows by CompanyID. A null or empty list returns an empty dictionary without
        /// touching the database.
        /// </summary>
        private IDictionary<long, CompanyInfo> getAllCompany(IList<long> companyInfo)
        {
            if (companyInfo == null || companyInfo.Count() <= 0 )
            {
                return new Dictionary<long, CompanyInfo>();
            }
            string companyBox = string.Join(",", companyInfo);
            var sql = string.Format("SELECT id as companyid,fullname as companyname,yuncid FROM fmd_company WHERE ID IN ({0})   ",companyBox);
            using (var db = Resolve<IDbContextFactory>().CreateFxMaster())
            {
                return db.Query<CompanyInfo>(sql).ToDictionary(selector => selector.CompanyID);
            }
        }
        /// <summary>
        /// Expects the keys "id", "dbname" and "tenantname" in the HashObject. A missing or
        /// non-positive id, or a blank dbname, returns an empty table. The dbname passed in only
        /// acts as a gate, because the query below reads the real name from FMD_AccountList.
        /// </summary>
        [WebMethod]
        public DataTable UserDetails(HashObject tenantItem)
        {
            if (tenantItem == null)
            {
                tenantItem = new HashObject();
            }
            var tenantId = tenantItem.GetValue("id", 0);
            var dbname =  tenantItem.GetValue("dbname", "");
            var tenantname = tenantItem.GetValue("tenantname", "");
            if (tenantId <= 0 || string.IsNullOrWhiteSpace(dbname))
            {
                return new DataTable();
            } 
            // The tenant must be currently known to the online user manager. Otherwise there is no
            // user list to report, and an empty table is returned.
            var tenantInfo = Resolve<IOnlineUserManager>().GetTenant(tenantId);
            if (tenantInfo==null)
            {
                return new DataTable();
            }
            using (IDbContext accountDb = Resolve<IDbContextFactory>().CreateFxMaster())
            {
                var accountInfo = accountDb.Query<TenantInfo>(" SELECT id as tenantid,dbname,aname,companyid FROM FMD_AccountList where id=@id", new { id = tenantId }).FirstOrDefault();
                // If the account row is not found, dbname becomes empty and the check below
                // returns an empty table.
                dbname = accountInfo != null ? accountInfo.DBName : "";
            }
            if (string.IsNullOrWhiteSpace(dbname))
            {
                return new DataTable();
            }
            var users = tenantInfo.GetAllUser();
            IList<string> list = new List<string>();
            // Builds one SELECT per online user. The session fields are embedded as literal
            // columns, so each result row carries both the employee's usercode and that user's
            // session data. Single quotes in sessionid are doubled to stay inside the string
            // literal.
            foreach (var item in users)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("SELECT usercode ");
                builder.Append(string.Format(" ,'{0}' as connecttime ",item.ConnectTime.ToLocalTime()));
                builder.Append(string.Format(" ,'{0}' as isapp ",item.IsApp));
                builder.Append(string.Format(" ,'{0}' as iserp ",item.IsErp));
                builder.Append(string.Format(" ,'{0}' as issys ",item.IsSys));
                builder.Append(string.Format(" ,'{0}' as sessionid ",(item.SessionID ?? "").Replace("'", "''")));
                builder.Append(string.Format(" ,{0} as tenantid ",item.TenantId));
                builder.Append(string.Format(" ,{0} as userid ",item.UserId));
                // The tenant database is addressed by a three-part name on the master connection,
                // with "]" doubled so the name stays inside the brackets. A user with no matching
                // bas_employee row produces no result row.
                builder.Append(string.Format(" FROM [{0}].dbo.bas_employee where eid={1}",dbname.Replace("]", "]]"),item.UserId));
                list.Add(builder.ToString());
            }
            IHashObjectList data = new HashObjectList();
            var sql = string.Join(" UNION ALL ", list);
            if (!string.IsNullOrWhiteSpace(sql))
            {
                using (var db=Resolve<IDbContextFactory>().CreateFxMaster())
                {
                   data= db.Select(sql, null, null, null, CommandType.Text, true);
                }
            }
            DataTable dataSource = new DataTable();
            dataSource.Columns.Add(new DataColumn("connecttime"));
            dataSource.Columns.Add(new DataColumn("isapp"));
            dataSource.Columns.Add(new DataColumn("iserp"));
            dataSource.Columns.Add(new DataColumn("issys"));
            dataSource.Columns.Add(new DataColumn("sessionid"));
            dataSource.Columns.Add(new DataColumn("tenantid"));
            dataSource.Columns.Add(new DataColumn("userid"));
            dataSource.Columns.Add(new DataColumn("usercode"));
            dataSource.Columns.Add(new DataColumn("aname"));
            // All values are read back as strings or ints with defaults. Every row's aname is the
            // tenantname the caller passed in, not a value from the database.
            foreach (var item in data)
            {
                var usercode = item.GetValue<string>("usercode", "");
                var connecttime = item.GetValue<string>("connecttime", "");
                var isapp = item.GetValue<string>("isapp", "");
                var iserp = item.GetValue<string>("iserp", "");
                var issys = item.GetValue<string>("issys", "");
                var sessionid = item.GetValue<string>("sessionid", "");
                var tenantidnumber = item.GetValue<int>("tenantid", 0);
                var useridnumber = item.GetValue<int>("userid", 0);

                DataRow row = dataSource.NewRow();
                row["connecttime"] = connecttime;
                row["isapp"] = isapp;
                row["iserp"] = iserp;
                row["issys"] = issys;
                row["sessionid"] = sessionid;
                row["tenantid"] = tenantidnumber;
                row["userid"] = useridnumber;
                row["usercode"] = usercode;
                row["aname"] = tenantname;
                dataSource.Rows.Add(row);
            }
            return dataSource;
        }
    }
	/// <summary>
	/// 公司信息
	/// </summary>
	[Serializable]
	public class CompanyInfo
	{
		/// <summary>
		/// 公司编号
		/// </summary>
		public long CompanyID { get; set; }
		/// <summary>
		/// 公司名称
		/// </summary>
		public string CompanyName { get; set; }
		/// <summary>
		/// 云平台ＩＤ
		/// </summary>
		public string YunCID { get; set; }
	}

	/// <summary>
	/// 企业信息
	/// </summary>
	[Serializable]
	public class TenantInfo
	{
		/// <summary>
		/// 公司编号
		/// </summary>
		public int CompanyID { get; set; }
		/// <summary>
		/// 企业编号
		/// </summary>
		public int TenantID { get; set; }
		/// <summary>
		/// 企业名称
		/// </summary>
		public string AName { get; set; }
		/// <summary>
		/// 数据库名称
		/// </summary>
		public string DBName { get; set; }
	}
}
