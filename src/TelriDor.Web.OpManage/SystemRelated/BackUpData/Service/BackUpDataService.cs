/*
 * Runs a manual one-off database backup. backupdata lists database names from the server's master
 * catalog. backup prepares the target file path on the web server's disk and then runs BACKUP
 * DATABASE, reporting the outcome as a ResultInfo code and message instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Logging;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.OpManage.SystemRelated.BackUpData.Service
{
    public class BackUpDataService:ITransientDependency
    {
        protected IDbContextFactory DbContextFacotry { get; }

        protected IDbContext IDbContext { get; set; }

        public BackUpDataService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        public List<string> backupdata()
        {
            // Names are added in query order, so the list is alphabetical.
            List<string> resule = new List<string>();
            string sql = "SELECT Name FROM Master..SysDatabases ORDER BY Name";
            using (this.IDbContext = this.DbContextFacotry.Create())
            {
                var result = this.IDbContext.Select(sql, null);
                for (var i = 0; i < result.Count; i++) 
                {                  
                    var data = result[i]["name"].ToString();
                    resule.Add(data);
                }
                return resule;
            }
        }

        public ResultInfo backup(BackUpDataDto dto)
        {
            string dbName = dto.DbName;
            string folder = dto.Folder;
            ResultInfo resultInfo = new ResultInfo();
            try
            {
                // Blank paths return PATH_IS_NULL before anything touches the disk.
                if (folder.IsNullOrWhiteSpace())
                {
                    resultInfo.Code = "PATH_IS_NULL";
                    resultInfo.Msg = "数据库备份路径不能为空！";
                    return resultInfo;
                }
                // Folder holds a full file path, and the part up to and including the last
                // backslash is its directory. Example: D:\bak\db1.bak gives index 6 and parent
                // D:\bak\.
                int index = folder.LastIndexOf('\\');
                string parentFolder = folder.Substring(0, index + 1);
                if (!Directory.Exists(parentFolder))
                {
                    Directory.CreateDirectory(parentFolder);
                }
                // An existing file at the target path is deleted first, so the backup writes a new
                // file instead of appending a backup set to the old one.
                if (File.Exists(folder))
                {
                    File.Delete(folder);
                }
            }
            catch (Exception ex)
            {
                // Errors while preparing the path return ERROR with the whole exception text in
                // Msg.
                resultInfo.Code = "ERROR";
                resultInfo.Msg = $"数据库备份失败！失败原因：{ex}";
                return resultInfo;
            }
            using (this.IDbContext = this.DbContextFacotry.Create())
            {
                try
                {
                    // The database name and file path are passed as parameters; the path parameter
                    // is spelled @folter in both places, so the two must stay matched.
                    string sql = "BACKUP DATABASE @dbname TO DISK = @folter";
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@folter", folder);
                    dbParameters.Add("@dbname", dbName);
                    CustomDapperExtensions.Execute(this.IDbContext, sql, dbParameters, null, 7200);
                    // SUCCESS is set only after Execute returns without an exception.
                    resultInfo.Code = "SUCCESS";
                    resultInfo.Msg = "数据库备份成功";
                    return resultInfo;
                }
                catch (Exception ex)
                {
                    // Failures are logged with the message only, while the caller gets the full
                    // exception text.
                    Log.Error(ex.Message);
                    resultInfo.Code = "ERROR";
                    resultInfo.Msg = $"数据库备份失败！失败原因：{ex}";
                    return resultInfo;
                }
            }
        }
    }
}
