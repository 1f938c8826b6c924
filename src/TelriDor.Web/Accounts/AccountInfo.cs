/*
 * Reads account-set rows from the master database. Each public method only chooses a WHERE
 * fragment and its parameters and hands them to Query. Query appends the fragment after "WHERE
 * 1=1", orders by displayorder and maps the rows to AccountList_Model. Because of this, every
 * fragment must begin with " AND".
 */
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Logins;
using TelriDor.Web.Models.MasterDB;

namespace TelriDor.Web.Accounts
{
    /// <summary>
    /// 账套信息: 读取主库的账套表(FMD_AccountList), 连公司表(FMD_Company)取公司与授权商
    /// </summary>
    public class AccountInfo : IAccountInfo
    {
        private readonly IDbContextFactory dbFactory;

        public AccountInfo(IDbContextFactory dbFactory)
        {
            this.dbFactory = dbFactory;
        }

        public IList<AccountList_Model> GetUserForAccount(UserInput userInput)
        {
            // With IsSaas off, CompanyFilter adds nothing and @companyname is bound but unused.
            // With it on, a null CompanyName becomes "" and then matches only a company whose
            // FullName is empty.
            return Query(" AND ac.display=1" + CompanyFilter(), new SqlDbParameters().Add("@companyname", userInput.CompanyName ?? string.Empty));
        }

        public IList<AccountList_Model> GetDisplayAll()
        {
            return Query(" AND ac.display=1", new SqlDbParameters());
        }

        public IList<AccountList_Model> GetDisplayForCompany(long companyid)
        {
            return Query(" AND ac.display=1 AND ac.companyid=@companyid", new SqlDbParameters().Add("@companyid", companyid));
        }

        public IList<AccountList_Model> GetAll(UserInput userInput)
        {
            return Query(CompanyFilter(), new SqlDbParameters().Add("@companyname", userInput.CompanyName ?? string.Empty));
        }

        public IList<AccountList_Model> GetItem(string aName)
        {
            // The one value is compared with both aname and acode, so either identifies the
            // account set, and more than one row can come back.
            return Query(" AND (ac.aname=@aname OR ac.acode=@aname)", new SqlDbParameters().Add("@aname", aName));
        }

        /// <summary>
        /// SaaS 按登录输入的公司全称取其账套
        /// </summary>
        private static string CompanyFilter()
        {
            return MasterConfigSettings.IsSaas ? " AND cm.FullName=@companyname" : string.Empty;
        }

        private IList<AccountList_Model> Query(string where, SqlDbParameters param)
        {
            // ISNULL turns a null companyid or dealerid into 0 and a null yuncid into "". dealerid
            // is also 0 when no FMD_Company row joins.
            var sql = @"SELECT ac.[id], ac.aguid, ac.acode, ac.aname, ac.dbname, ac.display, ac.displayorder, ac.actived, ac.createtime,
                ISNULL(ac.companyid,0) AS companyid, ISNULL(ac.yuncid,'') AS yuncid, ISNULL(cm.dealerid,0) AS dealerid
                FROM [dbo].[FMD_AccountList] ac LEFT JOIN FMD_Company cm ON ac.companyid=cm.id
                WHERE 1=1" + where + " ORDER BY ac.displayorder";
            using (var db = dbFactory.CreateFxMaster())
            {
                return db.Query<AccountList_Model>(sql, param).ToList();
            }
        }
    }
}
