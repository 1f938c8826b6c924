/*
 * Reads and writes Bill_PanelConfig rows for one key and user on a database context supplied by
 * the caller. Every method catches its exceptions and reports them through the returned object: it
 * sets Code to "ERROR" and Msg to the exception message instead of throwing. The methods set Code
 * only on failure; callers compare it to "SUCCESS". Save replaces a key's rows by deleting them
 * and inserting the new set inside a single transaction.
 */
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BillPublicService.PanelConfigProvider
{
    public class PanelConfigDataBaseStore_Domain
    {

        /// <summary>
        /// The context is owned by the caller and is not disposed here.
        /// </summary>
        private IDbContext dbContext = null;
        public PanelConfigDataBaseStore_Domain(IDbContext factory)
        {
            this.dbContext = factory;
        }

        /// <summary>
        /// Deletes every row for the key and user without a transaction. Unlike Save and Get, it
        /// does not log failures.
        /// </summary>
        internal ResultInfo Clear(string keyID, int eID)
        {
            var output = new ResultInfo();
            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@userid", eID);
                parameters.Add("@kid", keyID);
                dbContext.Execute("DELETE FROM  [Bill_PanelConfig] WHERE KeyID=@kid AND  eid=@userid;",parameters);
            }
            catch (Exception ex)
            {
                output.Code = "ERROR";
                output.Msg = ex.Message;
            }
            return output;
        }
        internal ResultInfo Save(List<Bill_PanelConfig_Entity> entity)
        {
            var output = new ResultInfo();
            // A null or empty list returns an error without touching the database.
            if ((entity ?? new List<Bill_PanelConfig_Entity>()).Count <= 0)
            {
                output.Code = "ERROR";
                output.Msg = "Data Is NULL";
                return output;
            }
            try
            {
                ((IDbConnection)dbContext).BeginTransaction();
                // The transaction begun through the IDbConnection cast above is the one used by
                // the delete, the insert and the commit below.
                var parameters = new SqlDbParameters();
                // The rows to delete are chosen by the first entry's EID and KeyID only, so every
                // entry must share them. SaveData builds its lists that way.
                parameters.Add("@userid", entity[0].EID);
                parameters.Add("@kid", entity[0].KeyID);
                // Delete and insert share one transaction, so a failed insert leaves the old rows
                // in place.
                dbContext.Execute("DELETE FROM  [Bill_PanelConfig] WHERE KeyID=@kid AND  eid=@userid;",parameters, dbContext.Transaction);
                // CreateDate is not in the column list, so any value set on the entity is not
                // stored.
                var sql = @" 
                                                                    INSERT INTO [Bill_PanelConfig]
                                                                                                   ([DataField]
                                                                                                   ,[IsVisible]
                                                                                                   ,[DisplayName]
                                                                                                   ,[ShowOrder]
                                                                                                   ,[BillType]
                                                                                                   ,[KeyID]
                                                                                                   ,[EID])
                                                                                             VALUES
                                                                                                   (@DataField
                                                                                                   ,@IsVisible
                                                                                                   ,@DisplayName
                                                                                                   ,@ShowOrder
                                                                                                   ,@BillType
                                                                                                   ,@KeyID
                                                                                                   ,@EID)";
                // The whole entity list is bound as the parameters of the insert.
                int result = dbContext.Execute(sql, entity, dbContext.Transaction);
                dbContext.Commit();
            }
            catch (Exception ex)
            {
                // Any failure, including one in the commit, rolls back and is logged.
                dbContext.Rollback();
                IocInstance.Log.Error(ex);
                output.Code = "ERROR";
                output.Msg = ex.Message;
            }
            return output;
        }
        internal ResultOutput<List<Bill_PanelConfig_Entity>> Get(string keyID, int eID)
        {
            var output = new ResultOutput<List<Bill_PanelConfig_Entity>>();
            try
            {
     
                // The result is sorted by showorder, and LoadData keeps that order when it splits
                // the rows into design and popup.
                string sql = @"SELECT 
                                                [id]
                                              ,[datafield]
                                              ,[isvisible]
                                              ,[displayname]
                                              ,[showorder]
                                              ,[billtype]
                                              ,[keyid]
                                              ,[eid]
                                              ,[createdate]
                                          FROM [Bill_PanelConfig] WHERE keyid=@keyID  AND Eid=@EID 
                                          ORDER BY  showorder ";
                var parameters = new SqlDbParameters();
                parameters.Add("@keyID",keyID);
                parameters.Add("@EID", eID);
                // On failure, ResultData keeps whatever ResultOutput starts with, so callers must
                // check Code first.
                output.ResultData=dbContext.Query<Bill_PanelConfig_Entity>(sql, parameters).ToList();
            }
            catch (Exception ex)
            {
               IocInstance.Log.Error(ex);
                output.Code = "ERROR";
                output.Msg = ex.Message;
            }
            return output;
        }
    }
}
