/*
 * Saves and loads per-user control widths as ControlsData rows. SaveData and InsertBatch stamp
 * rows with the session's EID, then on a background task delete matching rows and insert the new
 * ones, so a save replaces earlier widths instead of adding to them. Both return before the write
 * finishes, and failures are only logged. Query reads the rows back synchronously.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using JalviTec.ORM;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace TelriDor.Web.Core.ControlsService
{
    /// <summary>
    /// 控件数据存储服务
    /// </summary>
    public class ControlsService: WebService
    {
        /// <summary>
        /// With the NullLogger default, the Error calls below do nothing until a real logger is
        /// assigned.
        /// </summary>
        public ILogger logger { get; set; } = NullLogger.Instance;

        [WebMethod]
        public void SaveData(ControlsData data)
        {
            var tranModel = new SqlDbParameters();

            // These session values are read here, on the request thread, and captured by the task,
            // so the stored EID comes from the session and not from the client.
            var connStringSession = ConnectionUtils.GetSessionConnectionString;
            data.EID = SessionManager.EID;

            // Nothing awaits this task, so the caller sees no error, and a following Query may run
            // before the write lands.
            Task.Run(() =>
            {
                try
                {
                    using (var _dbContext = IocInstance.Resolve<IDbContextFactory>("").CreateDbContext(connStringSession))
                    {
                        // The delete must come first: its filter also matches the row being
                        // inserted, so the reverse order would erase that row.
                        _dbContext.Deleteable<ControlsData>().Where(it => it.KeyID == data.KeyID && it.dataField == data.dataField && it.EID == data.EID).Execute();
                        _dbContext.Insertable(data)
                                  .ExecuteCommand();
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("控件宽度保存报错："+ex.Message);
                }
            });
        }

        [WebMethod]
        public void InsertBatch(List<ControlsData> list)
        {
            var tranModel = new SqlDbParameters();

            var EID = SessionManager.EID;
            // The first item's KeyID applies to the whole batch; an empty list throws here, before
            // any task starts.
            var KeyID = list[0].KeyID;
            var connStringSession = ConnectionUtils.GetSessionConnectionString;
            Task.Run(() =>
            {
                try
                {
                    using (var _dbContext = IocInstance.Resolve<IDbContextFactory>("").CreateDbContext(connStringSession))
                    {
                        list.ForEach(e => e.EID = EID);
                        // Clears every field of this key for the user, so fields left out of the
                        // list lose their saved width.
                        _dbContext.Deleteable<ControlsData>(_dbContext.Transaction).Where(it => it.KeyID == KeyID && it.EID == EID).Execute();
                        _dbContext.InsertableRange<ControlsData>(list, _dbContext.Transaction)
                                 .ExecuteCommand();
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("控件宽度保存报错："+ex.Message);
                }
            });
        }


        [WebMethod]
        public List<ControlsData> Query(string KeyId, int Eid)
        {

            var tranModel = new SqlDbParameters();
            try
            {
                using (var _dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    tranModel.Add("@keyid", KeyId);
                    tranModel.Add("@Eid", SessionManager.EID);
                    return _dbContext.Query<ControlsData>("select * from Sys_ControlsConfig where keyid = @keyid and eid = @eid",
                        tranModel)
                        .ToList();
                }
            }
            catch (Exception ex) 
            {

                logger.Error("控件宽度保存报错："+ex.Message);
                // Callers get null, not an empty list, when the query fails.
                return null;
            }
        }

    }
}
