/*
 * Fills the page context with the source operator's id, a caption and a data provider that lists
 * the candidate target operators. Save then passes the source eid, the comma-separated target ids
 * and the copy type to the GP_CopyMultiLevel procedure in one transaction. Any exception is logged
 * and rolled back, and Save returns false. The page parameters object is shared between the
 * controller and the provider, so both work from the same EID.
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
    /// <summary>
    /// Copies one operator's multi-level data ranges to the operators selected on the page.
    /// </summary>
    public class MultiLevelRangeCopy : ParamsPagerController<MultiLevelRangeCopyPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The page needs EID so that it can send the same source operator back to Save.
            Context["EID"] = pageParams.EID;
            Context["text"] = string.Format("将操作员【{0}】的多级权限复制到所选中的操作员上", pageParams.FullName);
            // The provider gets the same pageParams instance, so its target list leaves out the
            // operator named in the text.
            Context["dataSource"] = new MultiLevelRangeCopyDataProvider(pageParams);
        }
        /// <summary>
        /// 保存方案
        /// </summary>
        [WebMethod]
        public bool Save(int eid, string copyids, int copytype)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    // If BeginTransaction itself throws, the catch still runs: it logs the error
                    // and returns false.
                    var transbaction = dbContext.BeginTransaction();                 
                    var parameters = new SqlDbParameters();
                    parameters.Add("@eid", eid);
                    parameters.Add("@copyids", copyids);
                    parameters.Add("@copytype", copytype);
                    // The whole copy runs in one procedure inside the transaction, so a failure
                    // leaves the targets as they were.
                    dbContext.ExecuteReturnValueProcedure("GP_CopyMultiLevel", parameters, transbaction);
                    // The commit is skipped rather than failing when no transaction is open.
                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Commit();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    LogWrite.Exception(ex);
                    // Rollback is guarded because the failure may come before any transaction was
                    // opened.
                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Rollback();
                    }
                    // The caller sees only false; the exception detail goes only to the log.
                    return false;
                }
            }
        }
    }
    [Serializable]
    public class MultiLevelRangeCopyPageParam : PageBaseParams
    {
        public MultiLevelRangeCopyPageParam()
        {
            // OperateId is taken from the session when the object is built, and SetQueryParams
            // refreshes it later.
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
    /// 多级权限复制数据提供者
    /// </summary>
    [Serializable]
    public class MultiLevelRangeCopyDataProvider : DbPagerDataSource
    {
        protected MultiLevelRangeCopyPageParam Params { get; set; }

        public MultiLevelRangeCopyDataProvider(MultiLevelRangeCopyPageParam pageParams)
        {
            this.Params = pageParams;
        }        

        protected override DataTable DoQuery()
        {
            // Targets exclude the source operator and type '00001' employees, the same rule as the
            // other copy pages.
            string condition =
                string.Format(
                    @"SELECT LU.eid,E.UserCode,E.FullName FROM Sys_LoginUser LU
                                                                INNER JOIN Bas_Employee E ON LU.eid=E.Eid
                                                                WHERE LU.eid <>{0} AND E.typeid <> '00001' ORDER BY LU.eid", Params.EID);
                      
            using (var db = CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                // The result has eid, UserCode and FullName columns, ordered by eid.
                var retData = db.ExecuteSQL(condition);

                return retData;
            }
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            // The incoming query values are ignored, and the query itself reads only Params.EID.
            this.Params.OperateId = SessionManager.EID;
        }
    }
}
