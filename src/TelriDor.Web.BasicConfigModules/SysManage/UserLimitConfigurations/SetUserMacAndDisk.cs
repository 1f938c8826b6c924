/*
 * Supplies a paged table of ERP login users joined to their employee records, limited to employee
 * types returned by F_GetAllManagerBaseTypeId for the current operator. The constructor keeps the
 * page parameters, SetQueryParams writes the session's EID into them, and DoQuery binds that value
 * into the SQL.
 */
using Galbenia.Web;
using System;
using System.Collections.Concurrent;
using System.Data;
using Galbenia;
using Galbenia.Web.Script;
using System.Web;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    /// <summary>
    /// 自定义数据源
    /// </summary>
    [Serializable]
    public class SetUserMacAndDisk : DbPagerDataSource
    {
       
        /// <summary>
        /// 获取页面参数的集合
        /// </summary>
        protected SetOperatorMacAndDiskPageParam Params { get; set; }
        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="pageParams">自定义页面参数</param>
        public SetUserMacAndDisk(SetOperatorMacAndDiskPageParam pageParams)
            : base(ConnectionUtils.GetSessionConnectionString)
        {
            Params = pageParams;
        }
     
        /// <summary>
        /// 执行查询
        /// </summary>
        protected override DataTable DoQuery(DbHelper dbHelper)
        {
            // Leaves out type '00001', the operator's own employee row and logins without isErp=1,
            // then sorts by UserCode.
            string execsql = @"
                        SELECT E.typeid AS etypeid,E.UserCode,E.FullName,l.validatelogin,e.EID
                        FROM Sys_LoginUser L,Bas_Employee E
                        WHERE L.EID = E.EID AND E.TypeId <> '00001'
                        AND E.TypeId IN (SELECT TypeId FROM F_GetAllManagerBaseTypeId('',3,@OperateId))
                        AND L.isErp=1
                        AND E.EID <> @OperateId ORDER BY E.UserCode";

            // One parameter serves both @OperateId references, the type-function argument and the
            // self-exclusion.
            dbHelper.AddParameter("@OperateId", Params.OperateId);
            return dbHelper.ExecuteSQL(execsql);
        }
        /// <summary>
        /// 重写方法
        /// </summary>
        /// <param name="queryParams"></param>
        public override void SetQueryParams(IHashObject queryParams)
        {
            // Ignores queryParams and overwrites any OperateId passed in through the page
            // parameters with the session EID.
            Params.OperateId = SessionManager.EID;
        }
    }
}
