/*
 * Reads and writes one company row in FMD_Company, chosen by the YunCID of the entity held in a
 * DomainEntityContext, whose properties supply the SQL parameters. All statements run on that
 * context's dbContext and its Transaction, so commit and rollback stay with the caller.
 * AddOrUpdate upserts through MERGE and returns the row id, UpdateCompany and Delay change narrow
 * column sets, and Query reads the row back. Insert, Update and Delete are not public and take a
 * context as an argument rather than using the field.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.DogClient.Entitys;
using System.Collections.Generic;

namespace TelriDor.Web.OpManage.Core
{
    /// <summary>
    /// Data access for FMD_Company rows, keyed by YunCID, in the context's transaction.
    /// </summary>
    public class CompanyDomainService
    {
        /// <summary>
        /// Set once in the constructor; every public method reads both the entity and the dbContext
        /// from it, so one service instance acts on one company.
        /// </summary>
        private readonly DomainEntityContext<FMD_CompanyEntity> doMainEntity;
        /// <summary>
        /// The NullLogger default stays in place only until the constructor swaps in
        /// IocInstance.Log.
        /// </summary>
        private ILogger log = new NullLogger();

        public CompanyDomainService(DomainEntityContext<FMD_CompanyEntity> doMainEntity)
        {
            this.doMainEntity = doMainEntity;
            log = IocInstance.Log;
        }

        /// <summary>
        /// Returns the id that the MERGE outputs, whether the company was inserted or updated; with
        /// no existing YunCID match, every column in the VALUES list is written.
        /// </summary>
        public long AddOrUpdate()
        {
            // The context and entity come from the field, so the service must have been built with
            // the company to save.
            var dbContext = doMainEntity.dbContext;
            var entity = doMainEntity.Entity;
            // The SQL text is constant, so this log line shows only the statement and the entity
            // values are logged separately below.
            var sql = MergeSql();
            log.Debug("======CompanyDomainService.AddOrUpdate:" + sql);
            // Writes the whole entity as JSON to the debug log.
            log.Debug("======doMainEntity.Entity:" + entity.ToJsonString());
            // The result is read as int although the method returns long, so ids beyond the int
            // range would not fit.
            return dbContext.ExecuteScalar<int>(sql, entity, dbContext.Transaction);
        }

        /// <summary>
        /// Match on yuncid alone. On a match, CONTENTS and the Dealer* fields keep their stored
        /// values. They are written only when the row is inserted.
        /// </summary>
        string MergeSql() {
            // OUTPUT inserted.id returns the row id on both paths, because for the UPDATE action
            // of a MERGE the inserted table holds the updated row. Every @ name in the USING list
            // must exist on the entity. The statement ends in a semicolon, which SQL Server
            // requires for MERGE. STATUS, CompanyID and DelayCount are not in the column list, so
            // a new row gets the table's defaults for them, or NULL where none is defined.
            return @";MERGE FMD_Company AS tgt 
                                USING (
                                SELECT          @YunCID
                                               ,@YunServerID
			                                   ,@FullName
			                                   ,@Tel
			                                   ,@UserCount
			                                   ,@CreateDate
			                                   ,@ExpireDate
			                                   ,@CONTENTS
			                                   ,@AllowAccount
			                                   ,@ServerExpireDate
			                                   ,@DealerCode
			                                   ,@DealerTel
			                                   ,@DealerConsultant
			                                   ,@DealerQQ
			                                   ,@DealerServiceDate
			                                   ,@DealerServiceUrl
                                               ,@HostUrl
                                ) AS source (	[YunCID]
                                               ,YunServerID
			                                   ,[FullName]
			                                   ,[Tel]
			                                   ,[UserCount]
			                                   ,[CreateDate]
			                                   ,[ExpireDate]
			                                   ,[CONTENTS]
			                                   ,[AllowAccount]
			                                   ,[ServerExpireDate]
			                                   ,[DealerCode]
			                                   ,[DealerTel]
			                                   ,[DealerConsultant]
			                                   ,[DealerQQ]
			                                   ,[DealerServiceDate]
			                                   ,[DealerServiceUrl]
                                               ,HostUrl)
                                ON (tgt.yuncid = source.yuncid)
                                WHEN MATCHED THEN 
                                        UPDATE SET tgt.FullName = source.FullName
					                                ,tgt.Tel=source.Tel
					                                ,tgt.UserCount=source.UserCount
					                                ,tgt.CreateDate=source.CreateDate
					                                ,tgt.[ExpireDate]=source.ExpireDate
				                                   ,tgt.[AllowAccount]=source.AllowAccount
				                                   ,tgt.[ServerExpireDate]=source.ServerExpireDate
 				                                   ,tgt.[HostUrl]=source.HostUrl
                                                   ,tgt.[YunServerID]=source.YunServerID
	                                WHEN NOT MATCHED THEN	
	                                    INSERT ([YunCID]
                                               ,YunServerID       
			                                   ,[FullName]
			                                   ,[Tel]
			                                   ,[UserCount]
			                                   ,[CreateDate]
			                                   ,[ExpireDate]
			                                   ,[CONTENTS]
			                                   ,[AllowAccount]
			                                   ,[ServerExpireDate]
			                                   ,[DealerCode]
			                                   ,[DealerTel]
			                                   ,[DealerConsultant]
			                                   ,[DealerQQ]
			                                   ,[DealerServiceDate]
			                                   ,[DealerServiceUrl]
			                                   ,[HostUrl])
	                                    VALUES (source.YunCID,source.YunServerID, source.FullName,source.Tel,source.UserCount,source.CreateDate
				                                ,source.ExpireDate,source.CONTENTS,source.AllowAccount,source.ServerExpireDate,source.DealerCode
				                                ,source.DealerTel,source.DealerConsultant,source.DealerQQ,source.DealerServiceDate,source.DealerServiceUrl,source.HostUrl)
                                        OUTPUT  inserted.id;";
        }
        /// <summary>
        /// Plain insert with no existence check. It also sets STATUS and CompanyID, which the MERGE
        /// does not.
        /// </summary>
        int Insert(DomainEntityContext<FMD_CompanyEntity> doMainEntity)
        {
            // Unlike the MERGE, this leaves YunServerID and HostUrl unset and never checks YunCID,
            // so calling it for an existing company adds another row with that YunCID unless a
            // table constraint rejects it.
            var dbContext = doMainEntity.dbContext;
            var entity = doMainEntity.Entity;
            var sql = @"INSERT INTO [FMD_Company]
                                           ([FullName]
                                           ,[Tel]
                                           ,[UserCount]
                                           ,[CreateDate]
                                           ,[ExpireDate]
                                           ,[STATUS]
                                           ,[CONTENTS]
                                           ,[AllowAccount]
                                           ,[CompanyID]
                                           ,[ServerExpireDate]
                                           ,[YunCID]
                                           ,[DealerCode]
                                           ,[DealerTel]
                                           ,[DealerConsultant]
                                           ,[DealerQQ]
                                           ,[DealerServiceDate]
                                           ,[DealerServiceUrl])
                                     VALUES(@FullName
                                            ,@Tel
                                            ,@UserCount
                                            ,@CreateDate
                                            ,@EXPIREDATE
                                            ,@STATUS
                                            ,@CONTENTS
                                            ,@AllowAccount
                                            ,@CompanyID
                                            ,@ServerExpireDate
                                            ,@YunCID
                                            ,@DealerCode
                                            ,@DealerTel
                                            ,@DealerConsultant
                                            ,@DealerQQ
                                            ,@DealerServiceDate
                                            ,@DealerServiceUrl )";
            // Returns Execute's result directly rather than the new id, unlike AddOrUpdate.
            return dbContext.Execute(sql, entity, dbContext.Transaction);
        }

        /// <summary>
        /// Full overwrite of the company's editable fields for one YunCID. Returns 0 when no such
        /// company exists.
        /// </summary>
        int Update(DomainEntityContext<FMD_CompanyEntity> doMainEntity)
        {
            // Takes its context from the argument, which may differ from the one the service was
            // constructed with.
            var dbContext = doMainEntity.dbContext;
            var entity = doMainEntity.Entity;
            // Overwrites CONTENTS, STATUS and every Dealer* column, which AddOrUpdate keeps on a
            // match, but leaves YunServerID, HostUrl and DelayCount as stored.
            var sql = @"UPDATE [FMD_Company]
                            SET [FullName] =@FullName 
                                    ,[Tel] = @Tel 
                                    ,[UserCount] = @UserCount 
                                    ,[DealerTel] = @DealerTel 
                                    ,[DealerConsultant] = @DealerConsultant 
                                    ,[DealerQQ] = @DealerQQ 
                                    ,[DealerServiceDate] = @DealerServiceDate 
                                    ,[DealerServiceUrl] = @DealerServiceUrl 
                                    ,[CreateDate] = @CreateDate 
                                    ,[ExpireDate] = @EXPIREDATE 
                                    ,[STATUS] = @STATUS 
                                    ,[CONTENTS] = @CONTENTS 
                                    ,[AllowAccount] =@AllowAccount 
                                    ,[DealerCode] = @DealerCode
                                    ,[ServerExpireDate] = @ServerExpireDate
                             WHERE  YunCID=@YunCID";
            return dbContext.Execute(sql, entity, dbContext.Transaction);
        }

        /// <summary>
        /// Changes only name and phone, leaving expiry and dealer data untouched.
        /// </summary>
        public int UpdateCompany()
        {
            var dbContext = doMainEntity.dbContext;
            var entity = doMainEntity.Entity;
            // Matches on YunCID alone, like every statement here, so all rows sharing that YunCID
            // change together.
            var sql = @"UPDATE [FMD_Company]
                            SET [FullName] =@FullName 
                                    ,[Tel] = @Tel 
                             WHERE  YunCID=@YunCID";
            return dbContext.Execute(sql, entity, dbContext.Transaction);
        }

        /// <summary>
        /// Extends a company's term: both expiry dates are replaced by the entity's values, and
        /// DelayCount is added to the stored counter; for example, stored 2 plus entity 1 gives 3.
        /// </summary>
        public int Delay()
        {
            var dbContext = doMainEntity.dbContext;
            var entity = doMainEntity.Entity;
            // If the stored DelayCount is NULL, NULL plus any value stays NULL, so this statement
            // does not start a counter.
            var sql = @"UPDATE [FMD_Company]
                            SET     [ExpireDate] = @EXPIREDATE 
                                    ,[ServerExpireDate] = @ServerExpireDate
                                    ,DelayCount=DelayCount+@DelayCount
                             WHERE  YunCID=@YunCID";
            return dbContext.Execute(sql, entity, dbContext.Transaction);
        }

        /// <summary>
        /// Lazy result, enumerated on the caller's connection.
        /// </summary>
        public IEnumerable<FMD_CompanyEntity> Query()
        {
            // Only the entity's YunCID is sent, through an anonymous object, so other entity
            // values play no part. The column list includes status and delaycount, which
            // AddOrUpdate never writes.
            var sql = @"SELECT [id]
                              ,[yuncid]
                              ,[yunserverid]
                              ,[fullname]
                              ,[tel]
                              ,[usercount]
                              ,[dealercode]
                              ,[dealertel]
                              ,[dealerconsultant]
                              ,[dealerqq]
                              ,[dealerservicedate]
                              ,[dealerserviceurl]
                              ,[createdate]
                              ,[expiredate]
                              ,[serverexpiredate]
                              ,[status]
                              ,[contents]
                              ,[allowaccount]
                              ,[delaycount]
                          FROM [FMD_Company]
                          WHERE yuncid=@yuncid";
            var dbContext = doMainEntity.dbContext;
            var entity = doMainEntity.Entity;
            // Runs on the context's transaction, so it sees changes made earlier in that same
            // transaction.
            return dbContext.Query<FMD_CompanyEntity>(sql, new
            {
                YunCID = entity.YunCID,
            }, dbContext.Transaction);
        }

        /// <summary>
        /// Child rows in fmd_rwxsysadmin go first, because they are found through the company id,
        /// which the second statement removes. The total count covers both deletes.
        /// </summary>
        internal int Delete(DomainEntityContext<FMD_CompanyEntity> doMainEntity)
        {
            var dbContext = doMainEntity.dbContext;
            var entity = doMainEntity.Entity;
            // The join limits the first delete to fmd_rwxsysadmin rows whose companyid is the id
            // of a company with this YunCID.
            var sql = @"  DELETE f FROM fmd_rwxsysadmin  f INNER JOIN  fmd_company c ON f.companyid=c.id where c.yuncid=@YunCID;";
            sql += @" DELETE FROM  [FMD_Company] WHERE  YunCID=@YunCID;";
            // Both statements go in one batch on the context's transaction, so when that
            // transaction is rolled back neither delete remains.
            return dbContext.Execute(sql, entity, dbContext.Transaction);
        }
    }
}
