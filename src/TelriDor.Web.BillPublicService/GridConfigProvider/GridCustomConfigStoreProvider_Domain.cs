/*
 * Stores per-user grid column settings in the Bill_GridConfig table, keyed by KeyID and EID. Get
 * reads a user's rows ordered by showorder, and Clear deletes them. Save replaces them wholesale
 * under a process-wide lock and one transaction. Each method reports failure by setting Code to
 * "ERROR" and Msg to the exception message, not by throwing. Get and Save also log the exception.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelriDor.Web.FrameWorks;
using Galbenia;
using Galbenia.Web.Ajax;
using TelriDor;

namespace TelriDor.Web.BillPublicService.GridConfigProvider
{
    public class GridCustomConfigStoreProvider_Domain
    {
        IDbContext dbContext = null;
        /// <summary>
        /// Static, so every instance in the process shares it. Only Save takes it; Clear and Get
        /// run without it.
        /// </summary>
        static object MutexObj = new object();
        public GridCustomConfigStoreProvider_Domain(IDbContext factory)
        {
            this.dbContext = factory;
        }
        /// <summary>
        /// Runs without an explicit transaction and does not log failures, unlike Save and Get.
        /// </summary>
        internal ResultInfo Clear(string keyID, int eID)
        {
            ResultInfo result = new ResultInfo();
            try
            {
                SqlDbParameters parma = new SqlDbParameters();
                parma.Add("@userid", eID);
                parma.Add("@kid", keyID);
                dbContext.Execute(@"DELETE FROM  [Bill_GridConfig]  WHERE KeyID=@kid AND  eid=@userid;", parma);
            }
            catch (Exception er)
            {
                result.Code = "ERROR";
                result.Msg = er.Message;
            }
            return result;
        }


        internal ResultInfo Save(List<Bill_GridConfig_Entity> entity)
        {
            ResultInfo result = new ResultInfo();
            // A null or empty list is refused before the lock is touched, so nothing is deleted.
            if ((entity == null ? new List<Bill_GridConfig_Entity>() : entity).Count <= 0)
            {
                result.Code = "ERROR";
                result.Msg = "Data Is NULL";
                return result;
            }
            bool inTransaction = false;
            try
            {
                // Each round waits up to 3 seconds for the lock and then sleeps 200 ms, blocking
                // the thread. With round counting from 0 to 10000 that allows 10001 attempts,
                // roughly 32000 seconds at worst.
                int maxRounds = 10000;
                int round = 0;
                while (round <= maxRounds && !Monitor.TryEnter(MutexObj, TimeSpan.FromMilliseconds(3000)))
                {
                    round++;
                    Task.Delay(200).ConfigureAwait(false).GetAwaiter().GetResult();
                }
                if (round > maxRounds)
                {
                    throw new Exception("获取锁失败，请稍后再试");
                }
                // Removes rows with IsBaseInfoExpand == 1 and IsVisible == 0. It edits the
                // caller's list in place, so the caller sees those rows gone.
                entity.RemoveAll(item => item.IsBaseInfoExpand == 1 && item.IsVisible == 0);
                // Keeps only the first row for each DataField, EID and KeyID; e.g. two "Amount"
                // rows for the same user and key become one. The result is a new list, so later
                // steps no longer touch the caller's list.
                entity = entity.GroupBy(p => new { p.DataField, p.EID, p.KeyID }).Select(g => g.First()).ToList();

                // If the filter above removed every row, entity[0] throws. The catch then rolls
                // back and returns ERROR.
                dbContext.BeginTransaction();
                inTransaction = true;
                SqlDbParameters parma = new SqlDbParameters();
                // Only the first row's EID and KeyID decide which old rows are deleted, so all
                // rows are expected to share one user and key.
                parma.Add("@userid", entity[0].EID);
                parma.Add("@kid", entity[0].KeyID);

                dbContext.Execute(@"DELETE FROM  [Bill_GridConfig]  WHERE KeyID=@kid AND  eid=@userid;", parma, dbContext.Transaction);

                // Inserted in the same transaction as the delete, so an insert failure also undoes
                // the delete.
                var res = dbContext.Execute(@" INSERT INTO [Bill_GridConfig]
                                               ([DataField]
                                                ,[IsVisible]
                                                ,[DisplayName]
                                                ,[ShowOrder]
                                                ,[KeyID]
                                                ,[EID]
                                                ,[FrozenCount]
                                                ,[PageSize]
                                                ,[Width]
                                                ,[IsBaseInfoExpand] 
                                                ,[DataType]
                                                ,[ColumnTypeName]
                                                ,[IsReportFormula]
                                                ,Align
                                                ,Format)
                                              VALUES(              
                                                @DataField
                                                ,@IsVisible
                                                ,@DisplayName
                                                ,@ShowOrder
                                                ,@KeyID
                                                ,@EID
                                                ,@FrozenCount
                                                ,@PageSize
                                                ,@Width
                                                ,@IsBaseInfoExpand
                                                ,@DataType
                                                ,@ColumnTypeName
                                                ,@IsReportFormula
                                                ,@Align
                                                ,@Format)", entity, dbContext.Transaction);
                // Covers the whole table, not just this user. Rows sharing DataField, KeyID,
                // ShowOrder and EID are cut to one. Ordering uses the partition columns, so which
                // duplicate survives is not fixed.
                dbContext.Execute(@"delete result from (
                        select ROW_NUMBER() over(partition by DataField, KeyID, showorder, EID
                        order by DataField, KeyID, showorder, EID) r, *from Bill_GridConfig t ) 
                        result where result.r != 1;",null, dbContext.Transaction);
                dbContext.Commit();
                // Cleared after commit so the catch block does not try to roll back a finished
                // transaction.
                inTransaction = false;
            }
            catch (Exception ex)
            {
                // Failures are logged, an open transaction is rolled back, and the result reports
                // "ERROR" with the exception message.
                IocInstance.Log.Error(ex);
                // Rollback runs only once BeginTransaction has happened. A rollback failure is
                // logged and swallowed, so Msg still carries the original error.
                if (inTransaction)
                {
                    try
                    {
                        dbContext.Transaction.Rollback();
                    }
                    catch (Exception rbEx)
                    {
                        IocInstance.Log.Error(rbEx);
                    }
                }
                result.Code = "ERROR";
                result.Msg = ex.Message;
            }
            finally
            {
                // Runs on every exit path so later Save calls are not blocked.
                Monitor.Exit(MutexObj);
            }
            return result;
        }

        /// <summary>
        /// On failure the error is logged, Code and Msg are set, and ResultData stays at its
        /// default.
        /// </summary>
        internal ResultOutput<List<Bill_GridConfig_Entity>> Get(string keyID, int eID)
        {
            ResultOutput<List<Bill_GridConfig_Entity>> result = new ResultOutput<List<Bill_GridConfig_Entity>>();
            try
            {
                string str = @"SELECT                      [ID]
                                                          ,[DataField]
                                                          ,[IsVisible]
                                                          ,[DisplayName]
                                                          ,[ShowOrder]
                                                          ,[KeyID]
                                                          ,[EID]
                                                          ,[CreateDate]
                                                          ,[FrozenCount]
                                                          ,[PageSize]
                                                          ,[Width]
                                                          ,[IsBaseInfoExpand] 
                                                          ,[DataType]
                                                          ,[ColumnTypeName]
                                                          ,[IsReportFormula]
                                                          ,Align
                                                          ,Format          
                                                      FROM [Bill_GridConfig]
                                                      WHERE keyid=@keyID  AND Eid=@EID 
                                                      ORDER BY  showorder ";
                SqlDbParameters parma = new SqlDbParameters();
                parma.Add("@keyID", keyID);
                parma.Add("@EID", eID);
                // Rows come back ordered by showorder, so the list gives the column display order.
                var source = dbContext.Query<Bill_GridConfig_Entity>(str, parma).ToList<Bill_GridConfig_Entity>();
                result.ResultData = (List<Bill_GridConfig_Entity>)source;
            }
            catch (Exception e)
            {
                IocInstance.Log.Error(e);
                result.Code = "ERROR";
                result.Msg = e.Message;
            }
            return result;
        }
    }
}
