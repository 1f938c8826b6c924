/*
 * Lists the databases on the SQL Server instance and restores one of them from a .bak file.
 * Restore runs one T-SQL batch in master that takes the target offline, reads the backup's logical
 * file names with RESTORE FILELISTONLY, restores over the target's current data and log files, and
 * brings it back online. If that batch fails, the finally block runs a second batch with the same
 * restore but without the offline and online steps. The returned message reflects whichever
 * attempt succeeded.
 */
using TelriDor;
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using TelriDor.Web.FrameWorks;
using Galbenia.Dependency;


namespace TelriDor.Web.OpManage.SystemRelated.RestoreData.Service
{
    public class RestoreDataService : ITransientDependency
    {
        protected IDbContextFactory DbContextFacotry { get; }
        protected IDbContext IDbContext { get; set; }
        public RestoreDataService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// Reads Master..SysDatabases, so system databases such as master and tempdb are listed
        /// along with user databases.
        /// </summary>
        public List<string> RestoreData()
        {
            List<string> dbnamelist = new List<string>();//数据库名集合
            using (var context =IDbContext = DbContextFacotry.Create())
            {
                try
                {
                    var ds = context.Select(@"SELECT Name FROM Master..SysDatabases ORDER BY Name");
                    for (int i = 0; i < ds.Count; i++)
                    {
                        string dbname = ds[i]["name"].ToString();
                        dbnamelist.Add(dbname);
                    }
                    return dbnamelist;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                
            }
        }
        /// <summary>
        /// 还原数据库
        /// </summary>
        /// <param name="name">数据库名</param>
        /// <param name="path">备份文件路径</param>
        public string Restore(string name, string path)
        {
            // Stays as the failure text unless one of the two attempts completes.
            string message = "数据库还原失败";
            // Tells the finally block whether the fallback batch is needed.
            bool restored = false;
            using (var context =IDbContext = DbContextFacotry.Create())
            {
                try
                {
                    // Keeps the file name up to the first dot, then up to the first underscore;
                    // for example, D:\bak\Shop_full.v2.bak gives Shop. That prefix is treated as a
                    // second database name and is taken offline and online along with the target.
                    var fileName = new System.IO.FileInfo(path).Name.Split('.')[0].Split('_')[0];
                    var filelogpath = fileName + "_log";
                    var mdf = name + ".mdf";
                    var ldf = name + ".ldf";
                    var sysaltfiles = "sysaltfiles";
                    // Doubling ] keeps the names valid inside the [..] identifiers concatenated
                    // into the script, since identifiers cannot be bound as parameters.
                    var safeName = name.Replace("]", "]]");
                    var safeFileName = fileName.Replace("]", "]]");

                    // @path and @name are bound rather than concatenated. Inside the script, the
                    // path is quoted by hand only for the dynamic FILELISTONLY statement.
                    var parameters = new SqlDbParameters();
                    parameters.Add("@path", path);
                    parameters.Add("@name", name);
                    // ROLLBACK IMMEDIATE disconnects other sessions so both databases can go
                    // offline. The temp table's columns match the RESTORE FILELISTONLY result set
                    // so INSERT ... EXEC can fill it, and SnapShotUrl is added when productversion
                    // compares above '13' to keep the column count matching. @BDNAME and @BLNAME
                    // are the target's file 1 and 2 paths from sysaltfiles. @DLNAME and @LLNAME
                    // are the backup's data and log logical names. MOVE with REPLACE writes the
                    // backup over the target's existing files.
                    string strSql1 = @"
                                                USE master

                                                ALTER DATABASE [" + safeFileName + @"] SET OFFLINE WITH ROLLBACK IMMEDIATE
                                                ALTER DATABASE [" + safeName + @"] SET OFFLINE WITH ROLLBACK IMMEDIATE
                                                 create table #filelistinfo
                                                    (
                                                    LogicalName nvarchar(128) null,
                                                    PhysicalName nvarchar(260) null,
                                                    Type char(1) null,
                                                    FileGroupName nvarchar(128) null,
                                                    FileSize bigint null ,
                                                    FileMaxSize Bigint null,
                                                    FileId bigint,
                                                    CreateLSN numeric(25,0),
                                                    DropLSN numeric(25,0) NULL,
                                                    UniqueID uniqueidentifier,
                                                    ReadOnlyLSN numeric(25,0) NULL,
                                                    ReadWriteLSN numeric(25,0) NULL,
                                                    BackupSizeInBytes bigint,
                                                    SourceBlockSize int,
                                                    FileGroupID int,
                                                    LogGroupGUID uniqueidentifier NULL,
                                                    DifferentialBaseLSN numeric(25,0) NULL,
                                                    DifferentialBaseGUID uniqueidentifier,
                                                    IsReadOnly bit,
                                                    IsPresent BIT,
                                                    TDEThumbprint NVARCHAR(50) NULL
                                                )
                                                declare @SqlVersion varchar(200);
                                                set @SqlVersion= cast(SERVERPROPERTY('productversion') as nvarchar)
                                                if @SqlVersion>'13'
                                                begin
															alter table #filelistinfo add SnapShotUrl varchar(2000) ;
														end   
                                                declare @filelistSQL varchar(8000),@BDNAME VARCHAR(260),@BLNAME VARCHAR(260),@DLNAME VARCHAR(50),@LLNAME VARCHAR(50),@DPNAME VARCHAR(260),@LPNAME VARCHAR(260)
                                                set @filelistSQL = 'RESTORE FILELISTONLY FROM DISK = ''' + REPLACE(@path, '''', '''''') + '''' ;
                                                insert into #filelistinfo exec(@filelistSQL)
                                                ------选择还原的数据库.mdf、.ldf位置
                                                SET @BDNAME=(select filename  from  " + sysaltfiles + @" where dbid=DB_ID(@name) and fileid=1);
                                                SET @BLNAME=(select filename  from  " + sysaltfiles + @" where dbid=DB_ID(@name) and fileid=2);
                                                ------.BAK文件.mdf、.ldf位置
                                                SET @DLNAME=(SELECT LogicalName FROM #filelistinfo WHERE Type='D');
                                                SET @LLNAME=(SELECT LogicalName FROM #filelistinfo WHERE Type='L');
                                                SET @DPNAME=(SELECT PhysicalName FROM #filelistinfo WHERE Type='D');
                                                SET @LPNAME=(SELECT PhysicalName FROM #filelistinfo WHERE Type='L');

                                                RESTORE DATABASE [" + safeName + @"] FROM DISK = @path with nounload, replace, stats = 10,
                                                MOVE @DLNAME to @BDNAME,
                                                MOVE @LLNAME to @BLNAME;
                                                drop table #filelistinfo;
                                                ALTER DATABASE [" + safeName + @"] SET ONLINE  WITH ROLLBACK IMMEDIATE;
                                                ALTER DATABASE [" + safeFileName + @"] SET ONLINE  WITH ROLLBACK IMMEDIATE;
                                                                          ";
                    // The timeout allows a long-running restore and is twice the fallback's 3600.
                    context.Execute(strSql1, parameters, commandTimeout: 7200);


                    // Reached only when the whole batch ran without an exception.
                    message = "数据库还原成功";
                    // Clears the cached web config for the tenant named by the restored database.
                    TelriDor.Web.Config.WebConfigSettings.InvalidateTenantCache(name);
                    restored = true;
                }
                catch (Exception ex)
                {
                    // The exception is logged and its message appended to the failure text, which
                    // is kept if the fallback also fails.
                    IocInstance.Log.Error(ex);
                    message = string.Format("数据库还原失败，异常原因：{0}", ex.Message);
                }
                finally
                {
                    // The try block's locals are not visible in finally, so the name pieces and
                    // parameters are built again.
                    var fileName = new System.IO.FileInfo(path).Name.Split('.')[0].Split('_')[0];
                    var filelogpath = fileName + "_log";
                    var mdf = name + ".mdf";
                    var ldf = name + ".ldf";
                    var sysaltfiles = "sysaltfiles";
                    var safeName = name.Replace("]", "]]");

                    var parameters = new SqlDbParameters();
                    parameters.Add("@path", path);
                    parameters.Add("@name", name);
                    // The same restore as the first batch without the ALTER DATABASE OFFLINE and
                    // ONLINE statements, so it never changes any database's online state.
                    string strSql = @"
USE master


 create table #filelistinfo
    (
    LogicalName nvarchar(128) null,
    PhysicalName nvarchar(260) null,
    Type char(1) null,
    FileGroupName nvarchar(128) null,
    FileSize bigint null ,
    FileMaxSize Bigint null,
    FileId bigint,
    CreateLSN numeric(25,0),
    DropLSN numeric(25,0) NULL,
    UniqueID uniqueidentifier,
    ReadOnlyLSN numeric(25,0) NULL,
    ReadWriteLSN numeric(25,0) NULL,
    BackupSizeInBytes bigint,
    SourceBlockSize int,
    FileGroupID int,
    LogGroupGUID uniqueidentifier NULL,
    DifferentialBaseLSN numeric(25,0) NULL,
    DifferentialBaseGUID uniqueidentifier,
    IsReadOnly bit,
    IsPresent BIT,
    TDEThumbprint NVARCHAR(50) NULL
)
declare @SqlVersion varchar(200);
set @SqlVersion= cast(SERVERPROPERTY('productversion') as nvarchar)
if @SqlVersion>'13'
begin
    alter table #filelistinfo add SnapShotUrl varchar(2000) ;
end   
declare @filelistSQL varchar(8000),@BDNAME VARCHAR(260),@BLNAME VARCHAR(260),@DLNAME VARCHAR(50),@LLNAME VARCHAR(50),@DPNAME VARCHAR(260),@LPNAME VARCHAR(260)
set @filelistSQL = 'RESTORE FILELISTONLY FROM DISK = ''' + REPLACE(@path, '''', '''''') + '''' ;
insert into #filelistinfo exec(@filelistSQL)
------选择还原的数据库.mdf、.ldf位置
SET @BDNAME=(select filename  from  " + sysaltfiles + @" where dbid=DB_ID(@name) and fileid=1);
SET @BLNAME=(select filename  from  " + sysaltfiles + @" where dbid=DB_ID(@name) and fileid=2);
------.BAK文件.mdf、.ldf位置
SET @DLNAME=(SELECT LogicalName FROM #filelistinfo WHERE Type='D');
SET @LLNAME=(SELECT LogicalName FROM #filelistinfo WHERE Type='L');
SET @DPNAME=(SELECT PhysicalName FROM #filelistinfo WHERE Type='D');
SET @LPNAME=(SELECT PhysicalName FROM #filelistinfo WHERE Type='L');

RESTORE DATABASE [" + safeName + @"] FROM DISK = @path with nounload, replace, stats = 10,
MOVE @DLNAME to @BDNAME,
MOVE @LLNAME to @BLNAME;
drop table #filelistinfo;

                          ";
                    // Runs only after the first attempt threw; a successful first restore skips
                    // the fallback.
                    if (!restored)
                    {
                        try
                        {
                            context.Execute(strSql, parameters, commandTimeout: 3600);
                            // The failure text is overwritten only when the fallback succeeds. A
                            // fallback failure is only logged, and the first attempt's message is
                            // returned.
                            message = "数据库还原成功";
                            TelriDor.Web.Config.WebConfigSettings.InvalidateTenantCache(name);
                        }
                        catch (Exception ex)
                        {
                            IocInstance.Log.Error(ex);
                        }
                    }
                }
                // Returned after the finally block has run, so it holds the outcome of both
                // attempts.
                return message;
            }
        }

        private void ClearCache()
        {
        }
    }
}
