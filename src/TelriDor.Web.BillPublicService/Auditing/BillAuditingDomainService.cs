/*
 * Writes and reads the audit records of a business bill through raw SQL on a caller-supplied
 * IDbContext, and every write passes that context's current Transaction. SaveAuditing creates the
 * Bill_Auditing header, then its Bill_AuditingStep rows, then points the header's
 * NextBillAuditStepID at the lowest new step ID, so the three calls must stay in that order. The
 * queries that read Bill_Auditing filter on IsDel=0, so a header flagged deleted no longer counts
 * as the bill's audit. Other methods record per-auditor events, set or read IfAudit on the bill's
 * own index table chosen by bill type, and list a scheme's supreme auditors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using JalviTec.ORM;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// Holds no state besides the logger; all data travels through the IDbContext and the argument
    /// objects.
    /// </summary>
    public class BillAuditingDomainService : IBillAuditingDomainService, ITransientDependency
    {
        ILogger Log { get; set; }

        public BillAuditingDomainService(ILogger log)
        {
            Log = log;
        }


        /// <summary>
        /// Returns an empty ResultOutput on success, and a duplicate submission surfaces as the
        /// EnCodeException thrown by SaveBillAuditing rather than through the result. Whether the
        /// three writes roll back together depends on the transaction the caller has opened on
        /// dbConn.
        /// </summary>
        public ResultOutput SaveAuditing(IDbContext dbConn, BillAuditingEntity auditingEntity)
        {
            ResultOutput result = new ResultOutput();

            //1、保存Bill_Auditing
            BillAuditingEntity auiditing = SaveBillAuditing(dbConn, auditingEntity);


            //2、保存Bill_AuditingStep
            SaveBillAuditingStep(dbConn, auiditing);

            //3、更新审核的下一步骤ID
            UpdateNextBillAuditStepID(dbConn, auiditing);

            return result;
        }


        /// <summary>
        /// Inserts the header only when no undeleted header exists for the same bill ID and type.
        /// It stores the new identity on the passed entity and returns that same object.
        /// </summary>
        BillAuditingEntity SaveBillAuditing(IDbContext conn, BillAuditingEntity auditingEntity)
        {
            // The batch returns one scalar either way: the new identity from SCOPE_IDENTITY, or
            // -999 as a sentinel when an undeleted header already exists. For example, a second
            // submit of bill 1001 with the same type returns -999 and leads to the exception
            // below.
            var insertSql = @"
                            IF NOT EXISTS(SELECT BillAuditID FROM Bill_Auditing where BillNumberID=@billnumberid AND BillType=@billType AND IsDel=0)
                            BEGIN
                                                        INSERT INTO Bill_Auditing
                                                        (
                                                            BillNumberID,
                                                            BillType,
                                                            AuditingID,
                                                            NextBillAuditStepID,
                                                            IfAudit,
                                                            CreateTime,
                                                            AuditingType
                                                        )
                                                        VALUES(
                                                            @BillNumberID,
                                                            @billtype,      
                                                            @AuditingID,
                                                            @NextBillAuditStepID,                    
                                                            @IfAudit,                  
                                                            getdate(),
                                                            @AuditingType            
                                                        );
                                 SELECT CAST(ISNULL(SCOPE_IDENTITY(),0) as BIGINT)  as BillAuditID;
                            END
                            ELSE
                            BEGIN
                                SELECT  CAST( -999  as BIGINT)as BillAuditID;
                            END; ";

            var sqlParas = new SqlDbParameters();
            sqlParas.Add("@BillNumberID", auditingEntity.BillNumberID);
            sqlParas.Add("@billtype", auditingEntity.BillType);
            sqlParas.Add("@AuditingID", auditingEntity.AuditingID);
            sqlParas.Add("@NextBillAuditStepID", auditingEntity.NextBillAuditStepID);
            sqlParas.Add("@IfAudit", auditingEntity.IfAudit);
            sqlParas.Add("@AuditingType", auditingEntity.AuditingType);
            var billAuditID=conn.ExecuteScalar<int>(insertSql, sqlParas, conn.Transaction);
            // The sentinel path logs the SQL text and throws EnCodeException with code EXISTS, so
            // the step insert and the next-step update in SaveAuditing never run.
            if (billAuditID == -999)
            {
                Log.ErrorFormat("SaveBillAuditing  Execute SQL  IS: {0},执行时间：{1}", insertSql, DateTime.Now);
                Log.ErrorFormat("{0},billAuditID IS：{1}", "当前单据已经存在审核数据,请勿重复提交", billAuditID);
                throw new EnCodeException("EXISTS",  "当前单据已经存在审核数据,请勿重复提交");
            }
            else
            {
                auditingEntity.BillAuditID = billAuditID;
            }
            return auditingEntity;
        }

        /// <summary>
        /// Bulk-inserts every step of the entity in one statement and tags each row with the
        /// header's BillAuditID, which is why SaveBillAuditing must run first. A null entity
        /// returns null, and a null step list returns the entity without touching the database. An
        /// empty list still runs the insert with zero rows.
        /// </summary>
        BillAuditingEntity SaveBillAuditingStep(IDbContext conn, BillAuditingEntity auditingEntity)
        {
            if (auditingEntity == null) return null;

            var steps = auditingEntity.StepEntity;

            if (steps == null) return auditingEntity;

            // The DataTable becomes a table-valued parameter of type dbo.TbType_Bill_AuditingStep,
            // so its column names and order need to match that database type.
            var dt = new DataTable();
            dt.Columns.Add("BillNumberID", typeof(long));
            dt.Columns.Add("BillType", typeof(int));
            dt.Columns.Add("BillAuditID", typeof(long));

            dt.Columns.Add("AuditingStepID", typeof(long));
            dt.Columns.Add("AuditingReasons", typeof(string));
            dt.Columns.Add("AuditingLevel", typeof(int));
            dt.Columns.Add("AuditingID", typeof(long));

            foreach (var item in steps)
            {
                var row = dt.NewRow();
                row["BillNumberID"] = item.BillNumberID;
                // The enum is stored as its int value to fit the int column declared above.
                row["BillType"] = (int)item.BillType;
                row["BillAuditID"] = auditingEntity.BillAuditID;
                row["AuditingStepID"] = item.AuditingStepID;
                row["AuditingReasons"] = item.AuditingReasons;
                row["AuditingLevel"] = item.AuditingLevel;
                row["AuditingID"] = item.AuditingID;
                dt.Rows.Add(row);
            }

            var sql = new StringBuilder();
            sql.AppendLine("INSERT INTO Bill_AuditingStep(BillNumberID,BillType,BillAuditID,AuditingStepID,AuditingReasons,AuditingLevel,AuditingID)");
            sql.AppendLine(@"SELECT [BillNumberID]
                                        ,[BillType]
                                        ,[BillAuditID]
                                        ,[AuditingStepID]
                                        ,[AuditingReasons]
                                        ,[AuditingLevel]
                                        ,AuditingID
                                    FROM @AuditingStep;");

            var sqlParas = new SqlDbParameters();
            sqlParas.Add("@AuditingStep", dt, "dbo.TbType_Bill_AuditingStep");
            conn.Execute(sql.ToString(), sqlParas,conn.Transaction);

            return auditingEntity;

        }

        /// <summary>
        /// 更新Bill_Auditing表的NextBillAuditStepID
        /// </summary>
        void UpdateNextBillAuditStepID(IDbContext conn, BillAuditingEntity auditingEntity)
        {
            // Sets NextBillAuditStepID to the smallest BillAuditStepID among this audit's steps,
            // or to -1 when none were inserted; with step IDs 57, 58 and 59 it becomes 57. It
            // relies on the step rows already existing, so it must follow SaveBillAuditingStep.
            string sql = @"UPDATE Bill_Auditing 
                        SET NextBillAuditStepID =(SELECT TOP 1  ISNULL(MIN(BillAuditStepID),-1)  FROM Bill_AuditingStep where BillNumberID =@billnumberid AND BillType=@billtype  AND  BillAuditID = @billAuditID)
                        WHERE BillNumberID =@billnumberid AND BillAuditID = @billAuditID";

            var sqlParas = new SqlDbParameters();
            sqlParas.Add("@billnumberid", auditingEntity.BillNumberID);
            sqlParas.Add("@billAuditID", auditingEntity.BillAuditID);
            sqlParas.Add("@billtype",(int) auditingEntity.BillType);
            conn.Execute(sql, sqlParas,conn.Transaction);
        }

        /// <summary>
        /// 查询单据的审核方案
        /// </summary>
        public BillAuditingEntity QueryBillAuditingIndex(IDbContext dbConn, AuditQueryParamsDto queryParams)
        {
            // The join to Sys_Auditing adds the scheme's InOrOut value, so a header whose
            // AuditingID has no Sys_Auditing row is not returned.
            string sql = @"SELECT ba.BillAuditID
                                ,ba.BillNumberID
                                ,ba.BillType,ba.AuditingID
                                ,ba.NextBillAuditStepID
                                ,ba.AuditingType
                                ,ba.IfAudit
                                ,ba.CreateTime 
                                ,sa.InOrOut
                            FROM Bill_Auditing ba 
	                            INNER JOIN Sys_Auditing sa ON ba.AuditingID=sa.AuditingID
                            WHERE ba.BillNumberID=@billnumberid and ba.BillType=@billtype  AND ba.IsDel=0";

            var sqlParas = new SqlDbParameters();
            sqlParas.Add("@billnumberid", queryParams.BillnumberID);
            sqlParas.Add("@billtype", queryParams.BillType);
            // Returns the first matching undeleted header, or null when the bill has no active
            // audit, so callers need to handle null.
            return  dbConn.Query<BillAuditingEntity>(sql, sqlParas,dbConn.Transaction,true).FirstOrDefault();
        }
        
        /// <summary>
        /// 查询当前步骤可审核者
        /// </summary>
        public IList<AuditingParsonEntity> QueryBillAuditingParson(IDbContext dbConn, AuditQueryParamsDto queryParams)
        {
            // Yields one row per non-supreme person configured for each step of the bill's active
            // audit, limited to headers whose IfAudit is 2 or 6 and steps whose StepStatus is 0 or
            // 2. A step with three configured people therefore appears three times, each with a
            // different EID. People with IsSupreme=1 are read separately by QuerySupreme.
            string sql = @"
                            SELECT  ba.BillAuditID
                                    ,ba.BillNumberID
                                    ,ba.BillType
                                    ,ba.IfAudit
                                    ,ba.AuditingID
                                    ,ba.AuditingType
                                    ,bstp.BillAuditStepID
                                    ,bstp.AuditingStepID
                                    ,bstp.AuditEIDS
                                    ,bstp.AuditingLevel
                                    ,sstp.PassType
                                    ,sap.EID
                                    ,sap.IsSupreme
                                    ,bstp.StepStatus
                                    ,sstp.InOrOut
                            FROM Bill_Auditing ba
							     INNER JOIN Bill_AuditingStep bstp ON bstp.BillAuditID = ba.BillAuditID and bstp.AuditingID = ba.AuditingID
                                 INNER JOIN Sys_AuditingStep sstp ON sstp.AuditingStepID = bstp.AuditingStepID and sstp.AuditingID = ba.AuditingID
                                 INNER JOIN Sys_Auditing_Person sap ON(sap.AuditingID = ba.AuditingID and sap.AuditingStepID = sstp.AuditingStepID AND  sap.IsSupreme = 0)
                            WHERE ba.IsDel = 0 AND ba.BillNumberID=@billnumberid AND ba.BillType=@billtype 
                                  AND ba.IfAudit IN(2,6) AND bstp.StepStatus IN(0,2)";

            var sqlParas = new SqlDbParameters();
            sqlParas.Add("@billnumberid", queryParams.BillnumberID);
            sqlParas.Add("@billtype", queryParams.BillType);
            // When nothing matches, the caller gets an empty list, not null.
            return dbConn.Query<AuditingParsonEntity>(sql, sqlParas, dbConn.Transaction, true).ToList();
        }

        public int InsertAuditingEvent( IDbContext dbConn,Bill_AuditingEventEntity entity)
        {            
            // The existence check skips the insert when a row already exists for the same bill,
            // bill type, auditor, audit header and step. A repeated call for the same auditor on
            // the same step therefore writes nothing instead of raising an error.
            var sql = @"
                        IF NOT  EXISTS(SELECT 1 FROM [dbo].[Bill_AuditingEvent] 
                                        WHERE  BillNumberID=@BillNumberID AND BillType=@BillType AND AuditEID=@AuditEID  
                                                AND BillAuditID=@BillAuditID  AND  BillAuditStepID=@BillAuditStepID) 
                        BEGIN

                                            INSERT INTO [dbo].[Bill_AuditingEvent]
                                                                ([BillNumberID]
                                                                ,[BillType]
                                                                ,[AuditEID]
                                                                ,[BillAuditID]
                                                                ,[BillAuditStepID]
                                                                ,[AuditingExplain]
                                                                ,[AudtingTime]
                                                                ,[AuditingStatus]
                                                                ,[IsSupreme]
                                                                ,[AuditingLevel]
                                                                ,[HandleType]
                                                                ,[AuditingID])
                                                VALUES
                                                    (@BillNumberID
                                                    ,@BillType
                                                    ,@AuditEID
                                                    ,@BillAuditID
                                                    ,@BillAuditStepID
                                                    ,@AuditingExplain
                                                    ,@AudtingTime
                                                    ,@AuditingStatus
                                                    ,@IsSupreme
                                                    ,@AuditingLevel
                                                    ,@HandleType
                                                    ,@AuditingID)
                    END";

            // The entity itself supplies the named parameters, so its property names must match
            // the @ names in the SQL.
            return dbConn.Execute(sql, entity,dbConn.Transaction);
        }


        /// <summary>
        /// Writes the status to the bill's index table, whose name GetIndexTable derives from the
        /// bill type. Returns false without writing when dto is null or no table name is known, and
        /// otherwise returns true even if no row matched.
        /// </summary>
        public bool UpdateBillIfAudit(IDbContext conn, BillAuditUpdateDto dto)
        {
            if (dto == null) return false;

            string tableName = BillTypeOfTable.GetIndexTable(dto.BillType);
            if (tableName.IsNullOrWhiteSpace()) return false;

            // The table name and the integer status are placed into the SQL text, while bill type
            // and ID stay parameters; an UpdateStatus whose int value is 3 gives SET IfAudit=3.
            string sql = $"Update {tableName} SET IfAudit={(int)dto.UpdateStatus} where BillType=@billtype AND BillNumberId=@billnumberid";
            var sqlParas = new SqlDbParameters();
            sqlParas.Add("@billtype",dto.BillType);
            sqlParas.Add("@billnumberid", dto.BillnumberID);
            conn.Execute(sql,sqlParas, conn.Transaction);
            return true;
        }

       

        /// <summary>
        /// Reads the IndexTable name for a bill type from Sys_BillName within the current
        /// transaction.
        /// </summary>
        string getDbName(IDbContext conn,BillType billtype)
        {
            var sql = @"SELECT IndexTable FROM  Sys_BillName where BillType=@billtype";

            var sqlParas = new SqlDbParameters();
            sqlParas.Add("@billtype", billtype);
            var tableName = conn.ExecuteSingle<string>(string.Empty,sql, sqlParas, conn.Transaction);
            return tableName;
        }

        /// <summary>
        /// Reads IfAudit from the bill's index table and casts it to IfAuditStatus. A null dto, a
        /// BillnumberID of zero or less, or a bill type without a known table each return
        /// OriginalDraft without querying.
        /// </summary>
        public IfAuditStatus QueryBillStatus(IDbContext conn, QueryBillStatusDto dto)
        {
            if (dto == null) return IfAuditStatus.OriginalDraft;
            if (dto.BillnumberID <=0) return IfAuditStatus.OriginalDraft;

            string tableName = BillTypeOfTable.GetIndexTable(dto.BillType);
            if (tableName.IsNullOrWhiteSpace()) return IfAuditStatus.OriginalDraft;

            string sql = $"SELECT  TOP 1 IfAudit FROM {tableName} where BillType=@billtype AND BillNumberId=@billnumberid";

            var sqlParas = new SqlDbParameters();
            sqlParas.Add("@billtype", dto.BillType);
            sqlParas.Add("@billnumberid", dto.BillnumberID);
            // TOP 1 keeps the result to a single value even if several rows share the bill type
            // and ID.
            return (IfAuditStatus)conn.ExecuteSingle(0, sql, sqlParas, conn.Transaction);
        }

        /// <summary>
        /// Lists the EIDs flagged IsSupreme=1 for a scheme, the people QueryBillAuditingParson
        /// leaves out; an empty list means the scheme has none.
        /// </summary>
        public IList<long> QuerySupreme( IDbContext dbConn, long auditingID)
        {
            string sql = @"SELECT EID FROM Sys_Auditing_Person where AuditingID=@auditingID and IsSupreme=1";

            var paras = new SqlDbParameters();
            paras.Add("@auditingID",auditingID);
            return dbConn.Query<long>(sql, paras).ToList();
        }
    }
}
