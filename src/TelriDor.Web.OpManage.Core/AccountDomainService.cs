/*
 * Reads and writes FMD_AccountList rows for the account entity held in a DomainEntityContext,
 * whose dbContext supplies the connection and transaction. AddOrUpdate upserts the entity with a
 * MERGE keyed on YunCID plus AGUID and returns the row id. Query and CompanyToQuery read rows back
 * by that key or by YunCID alone, and Del and Delete remove rows. Every statement passes
 * dbContext.Transaction, so a caller can run several of these calls in one transaction. Every
 * method except Delete reads the context given to the constructor.
 */
using TelriDor.DbConnection;
using JalviTec.DogClient.Entitys;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.OpManage.Core
{
    class AccountDomainService
    {
        /// <summary>
        /// Supplies the entity whose properties feed the SQL parameters and the dbContext that runs
        /// the statements; only the one-argument constructor sets it.
        /// </summary>
        private readonly DomainEntityContext<FMD_AccountListEntity> doMainEntity;

        public AccountDomainService()
        {
        }

        public AccountDomainService(DomainEntityContext<FMD_AccountListEntity> doMainEntity)
        {
            this.doMainEntity = doMainEntity;
        }

        /// <summary>
        /// Passes the entity itself as the parameter object, so each @ name in the MERGE is bound
        /// from the entity property of that name. The OUTPUT clause yields inserted.id: for a
        /// matched row that is the id of the updated row, and for a new row it is the id just
        /// created, so the caller gets the row id either way.
        /// </summary>
        public long AddOrUpdate()
        {
            var dbContext = doMainEntity.dbContext;
            var entity = doMainEntity.Entity;
            var sql = MergeSql();
            return dbContext.ExecuteSingle<long>(0, sql, entity, dbContext.Transaction, null, CommandType.Text);
        }

        /// <summary>
        /// The USING clause turns the parameters into a one-row source, and ON matches it against a
        /// stored row with the same yuncid and AGUID. On a match only DBName, ACode, AName,
        /// Actived, CreateTime, dbserver, dbuser and dbpwd are overwritten. Display, DisplayOrder,
        /// IsOpenApi, ISDeleted, Used, IsFromYearProc and CompanyID keep their stored values.
        /// Without a match every source column is inserted. SQL Server requires a MERGE to end with
        /// a semicolon.
        /// </summary>
        string MergeSql()
        {
            return @";MERGE FMD_AccountList AS tgt 
                            USING (
                                    SELECT   @AGUID
                                            ,@DBName
                                            ,@ACode
                                            ,@AName
                                            ,@Display
                                            ,@DisplayOrder
                                            ,@Actived
                                            ,@CreateTime
                                            ,@IsOpenApi
                                            ,@ISDeleted
                                            ,@USED
                                            ,@IsFromYearProc
                                            ,@dbserver
                                            ,@dbuser
                                            ,@dbpwd
                                            ,@CompanyID
                                            ,@YunCID) AS source (  
                                            [AGUID]
                                           ,[DBName]
                                           ,[ACode]
                                           ,[AName]
                                           ,[Display]
                                           ,[DisplayOrder]
                                           ,[Actived]
                                           ,[CreateTime]
                                           ,[IsOpenApi]
                                           ,[ISDeleted]
                                           ,[Used]
                                           ,[IsFromYearProc]
                                           ,dbserver
                                            ,dbuser
                                            ,dbpwd,CompanyID,YunCID)
                            ON (tgt.yuncid = source.yuncid AND tgt.AGUID=source.AGUID)
                            WHEN MATCHED THEN 
                                    UPDATE SET  tgt.[DBName]=source.[DBName]
						                            ,tgt.[ACode]=source.[ACode]
						                            ,tgt.[AName]=source.[AName]
						                            ,tgt.[Actived]=source.[Actived]
				                               ,tgt.[CreateTime]=source.[CreateTime]
				                               ,tgt.[dbserver]=source.[dbserver]
				                               ,tgt.[dbuser]=source.[dbuser]
				                               ,tgt.[dbpwd]=source.[dbpwd]                                                
	                            WHEN NOT MATCHED THEN	
	                                INSERT ([AGUID]
                                           ,[DBName]
                                           ,[ACode]
                                           ,[AName]
                                           ,[Display]
                                           ,[DisplayOrder]
                                           ,[Actived]
                                           ,[CreateTime]
                                           ,[IsOpenApi]
                                           ,[ISDeleted]
                                           ,[Used]
                                           ,[IsFromYearProc]
                                           ,[YunCID] 
                                            ,dbserver
                                            ,dbuser
                                            ,dbpwd
                                            ,CompanyID)
	                                VALUES (source.AGUID, source.DBName,source.ACode,source.AName,source.Display
				                            ,source.DisplayOrder,source.Actived,source.CreateTime,source.IsOpenApi,source.ISDeleted
				                            ,source.Used,source.IsFromYearProc,source.YunCID,source.dbserver,source.dbuser,source.dbpwd,source.CompanyID)
                                     OUTPUT  inserted.id;";
        }

        /// <summary>
        /// Returns the rows that match both the entity's YunCID and AGUID. The anonymous object
        /// supplies only those two parameters. An empty result means no row with that upsert key is
        /// stored yet.
        /// </summary>
        public IEnumerable<FMD_AccountListEntity> Query()
        {
            var sql = @"SELECT [id]
                                  ,[aguid]
                                  ,[dbname]
                                  ,[acode]
                                  ,[aname]
                                  ,[display]
                                  ,[displayorder]
                                  ,[actived]
                                  ,[createtime]
                                  ,[isopenapi]
                                  ,[isdeleted]
                                  ,[used]
                                  ,[isfromyearproc]
                                  ,[companyid]
                                  ,[dbserver]
                                  ,[dbuser]
                                  ,[dbpwd]
                                  ,yuncid
                              FROM [FMD_AccountList]
                          WHERE yuncid=@yuncid AND AGUID=@AGUID ";
            var dbContext = doMainEntity.dbContext;
            var entity = doMainEntity.Entity;
            return dbContext.Query<FMD_AccountListEntity>(sql, new
            {
                YunCID = entity.YunCID,
                AGUID = entity.AGUID
            }, dbContext.Transaction);
        }

        /// <summary>
        /// Uses the same column list as Query but filters on YunCID alone, so it returns every
        /// account row of that YunCID. ToList materializes the rows before they are returned.
        /// </summary>
        public IList<FMD_AccountListEntity> CompanyToQuery()
        {
            var sql = @"SELECT [id]
                                  ,[aguid]
                                  ,[dbname]
                                  ,[acode]
                                  ,[aname]
                                  ,[display]
                                  ,[displayorder]
                                  ,[actived]
                                  ,[createtime]
                                  ,[isopenapi]
                                  ,[isdeleted]
                                  ,[used]
                                  ,[isfromyearproc]
                                  ,[companyid]
                                  ,[dbserver]
                                  ,[dbuser]
                                  ,[dbpwd]
                                  ,yuncid
                              FROM [FMD_AccountList]
                          WHERE yuncid=@yuncid ";
            var dbContext = doMainEntity.dbContext;
            var entity = doMainEntity.Entity;
            return dbContext.Query<FMD_AccountListEntity>(sql, new
            {
                YunCID = entity.YunCID,
            }, dbContext.Transaction).ToList();
        }

        /// <summary>
        /// Deletes by AGUID, but checks YunCID on the joined FMD_Company row through CompanyID
        /// rather than on the account row's own yuncid column. An account whose CompanyID has no
        /// matching company row is therefore not deleted. Returns the count that Execute reports.
        /// </summary>
        public int Del()
        {
            var sql = @" DELETE   a  
                            FROM[FMD_AccountList] a
                                  INNER JOIN dbo.FMD_Company b ON a.CompanyID = b.Id
                            WHERE a.AGUID =@aguid  AND b.YunCID = @yuncid";
            var dbContext = doMainEntity.dbContext;
            var entity = doMainEntity.Entity;
            return dbContext.Execute(sql, new
            {
                YunCID = entity.YunCID,
                AGUID = entity.AGUID
            }, dbContext.Transaction);
        }


        /// <summary>
        /// Takes its connection, transaction and YunCID from the company context passed in, not
        /// from doMainEntity. It removes every account row with that YunCID, whatever its AGUID or
        /// CompanyID.
        /// </summary>
        public int Delete(DomainEntityContext<FMD_CompanyEntity> company)
        {
            var sql = @" DELETE   a  
                            FROM [FMD_AccountList] a
                            WHERE  a.YunCID =@yuncid";

            var dbContext = company.dbContext;
            var entity = company.Entity;
            return dbContext.Execute(sql, new
            {
                YunCID = entity.YunCID,
            }, dbContext.Transaction);
        }
    }
}
