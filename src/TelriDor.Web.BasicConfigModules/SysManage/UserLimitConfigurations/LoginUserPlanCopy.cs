/*
 * Copies one operator's operator plan to the operators picked from a list. Initialize shows the
 * source operator's name and binds a data provider that lists every other login user who is not of
 * employee type '00001'. Save passes the source eid, the comma-separated target ids and the copy
 * type to a stored procedure inside a transaction and commits. Unlike the function-rights copy, it
 * clears no cached rights afterwards. On any exception Save logs it, rolls back an open
 * transaction and returns false.
 */
using System;
using Galbenia.Common;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using System.Data;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using JalviTec.Standard;
using TelriDor.Web.Logger;
using TelriDor.Web.Core.Pages;
using Galbenia.Web;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    public class LoginUserPlanCopy : ParamsPagerController<LoginUserPlanCopyPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The source eid is put on the page to match Save's eid parameter.
            Context["EID"] = pageParams.EID;
            Context["text"] = string.Format("将操作员【{0}】的操作员方案复制到所选中的操作员上", pageParams.FullName);
            // The provider shares this pageParams object and uses its EID to leave the source
            // operator out of the list.
            Context["dataSource"] = new LoginUserPlanCopyDataProvider(pageParams);
        }
        /// <summary>
        /// 保存用户设置方案
        /// </summary>
        [WebMethod]
        public bool Save(int eid, string copyids, int copytype)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();
                try
                {
                    // The transaction starts first, so a failure in the procedure or the commit is
                    // rolled back in the catch.
                    var transbaction = dbContext.BeginTransaction();

                    parameters.Add("@eid", eid);
                    parameters.Add("@copyids", copyids);
                    parameters.Add("@copytype", copytype);

                    // copyids is passed unsplit, for example "12,15"; the procedure's return value
                    // is ignored.
                    dbContext.ExecuteReturnValueProcedure("GP_CopyLoginUserPlan", parameters, transbaction);
                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Commit();
                    }

                    // Returns true once the commit has gone through; no cache is cleared here.
                    return true;
                }
                catch (Exception ex)
                {
                    // Failures never reach the caller; the client sees only false.
                    LogWrite.Exception(ex);
                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Rollback();
                    }
                    return false;
                }
            }
        }
    }
    [Serializable]
    public class LoginUserPlanCopyPageParam : PageBaseParams
    {
        public LoginUserPlanCopyPageParam()
        {
            // Defaults to the signed-in operator when the object is constructed.
            OperateId = SessionManager.EID;
        }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperateId { get; set; }
        public int EID { get; set; }

        public string FullName { get; set; }
    }
    /// <summary>
    /// 操作员方案数据提供者
    /// </summary>
    [Serializable]
    public class LoginUserPlanCopyDataProvider : DbPagerDataSource
    {
        protected LoginUserPlanCopyPageParam Params { get; set; }

        public LoginUserPlanCopyDataProvider(LoginUserPlanCopyPageParam pageParams)
        {
            this.Params = pageParams;
        }        

        /// <summary>
        /// Returns eid, UserCode and FullName for each other login user, ordered by eid; the int
        /// EID is formatted into the SQL, so 7 gives "LU.eid &lt;&gt;7".
        /// </summary>
        protected override DataTable DoQuery()
        {
            string condition = string.Format(
                @"SELECT LU.eid,E.UserCode,E.FullName FROM Sys_LoginUser LU
                                                                INNER JOIN Bas_Employee E ON LU.eid=E.Eid
                                                                WHERE LU.eid <>{0} AND E.typeid <> '00001' ORDER BY LU.eid"
                , Params.EID);

            using (var db = CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                var retData = db.ExecuteSQL(condition);

                return retData;
            }
        }

        /// <summary>
        /// The query arguments are ignored; only OperateId is refreshed from the session.
        /// </summary>
        public override void SetQueryParams(IHashObject queryParams)
        {
            this.Params.OperateId = SessionManager.EID;
        }
    }
}
