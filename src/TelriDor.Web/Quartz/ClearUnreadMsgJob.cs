/*
 * Runs as a Quartz job that deletes unread messages in each active, undeleted account database. It
 * follows the same steps as ClearReadMsgJob but passes @OperateType 2 to GP_AutoDeleteMsg. Account
 * names come from FMD_AccountList in the master database; if that read throws, the error is logged
 * and the job stops. Every non-empty name gets its own DbContext and transaction, so a failure in
 * one database rolls back only that database's work and is logged with its name.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using System.Data;
using TelriDor;

namespace TelriDor.Web.Quartz
{
    [global::Quartz.DisallowConcurrentExecution]
    public class ClearUnreadMsgJob : global::Quartz.IJob
    {

        public async Task Execute(global::Quartz.IJobExecutionContext context)
        {
            await Task.Run(() => { ClearUnreadMsg(); });
        }

        private void ClearUnreadMsg()
        {
            IHashObjectList data = new HashObjectList();
            using (DbContext dc = new DbContext(ConnectionUtils.GetFxMasterDBConnection()))
            {

                try
                {
                    // Only the DBName column is needed, because each account's connection string
                    // is built by ConnectionUtils from its name.
                    data = dc.Select("SELECT DBName FROM FMD_AccountList WHERE Actived=1 AND ISDeleted=0");
                }
                catch (Exception ex)
                {
                    Logger.Error("自动删除未读消息：获取账套列表失败！", ex);
                    return;
                }
            }

            if (data != null && data.Count > 0)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    // Rows with a missing or empty name are skipped and never given a connection.
                    if (!string.IsNullOrEmpty(data[i].GetValue("dbname", string.Empty)))
                    {
                        using (var dc = new DbContext(ConnectionUtils.GetConnectionString(data[i].GetValue("dbname", string.Empty))))
                        {
                            if (!dc.HasBeginTransaction())
                            {
                                dc.BeginTransaction();
                            }
                            try
                            {

                                SqlDbParameters p = new SqlDbParameters();

                                p.Add("@OperateType", 2);    //1：已读消息；2：未读消息

                                dc.Execute("GP_AutoDeleteMsg", p, dc.Transaction, null, CommandType.StoredProcedure);

                                if (dc.HasBeginTransaction())
                                {
                                    dc.Commit();
                                }
                            }
                            catch (Exception ex)
                            {
                                // The rollback runs before logging, undoing whatever the procedure
                                // did in that database before the next account is tried.
                                if (dc.HasBeginTransaction())
                                {
                                    dc.Rollback();
                                }
                                Logger.Error("自动删除未读消息失败（账套名称：" + data[i].GetValue("dbname", string.Empty) + "）！", ex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 日志
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Resolve<TelriDor.ILogger>();
    }
}
