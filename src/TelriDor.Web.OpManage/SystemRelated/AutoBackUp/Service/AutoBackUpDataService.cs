/*
 * Service behind the create and detail pages. getDatasource asks a stored procedure on the
 * FxMaster database for the database list. ExistsJob prepares msdb and checks the job name.
 * NAddJob or AddJob then create the per-database folders and the SQL Server job through BackUpJob.
 */
using System;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Dto;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Service
{
    public class AutoBackUpDataService:ITransientDependency
    {

        protected IDbContextFactory DbContextFacotry { get; }

        protected IDbContext IDbContext { get; set; }


        public AutoBackUpDataService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }
        /// <summary>
        /// 获取数据库名称数据
        /// </summary>
        /// <returns></returns>
        public IHashObjectList getDatasource()
        {
            
            var result = new AutoBackUpDataSourceDto();
            // The factory here comes from IocInstance, not the constructor argument;
            // CreateFxMaster opens a context on the FxMaster database.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
            {
                var dbParameters = new SqlDbParameters();

                // The procedure receives the table name, the master database name, and the version
                // and product tag from VersionInfo; its rows are returned as they come.
                dbParameters.Add("@zttablename", "Sys_SysData");
                dbParameters.Add("@masterdb", ConnectionUtils.GetFxMasterDBName.ToString());
                dbParameters.Add("@version", VersionInfo.GetVersion.ToString());
                dbParameters.Add("@productType", VersionInfo.ProductTag.ToString());

                return CustomDapperExtensions.Select(db, "GP_RWXZTSelect", dbParameters, commandType: System.Data.CommandType.StoredProcedure);

            }
        }




        public void NAddJob(BackUpJob backupjob)
        {
            // Turns the bool result into an exception, so callers need no separate check.
            if (!this.AddJob(backupjob))
            {
                throw new InvalidOperationException("备份计划创建失败！");
            }
        }
        public bool ExistsJob(BackUpJob bj)
        {
            // The order matters: the msdb procedure is ensured first, then server options are set,
            // and only then is the name looked up. The result is true when no job with this name
            // exists.
            bj.CreateMsdbProc();
            bj.Confige();

            return bj.Exists();
        }
        public bool AddJob(BackUpJob backupjob)
        {
            // Only the value 1 turns on folder creation; any other value skips it.
            bool bCrtDir = backupjob.IsCrtDir==1?true:false;
            bool result = true;
            try
            {
                if (bCrtDir)
                {
                    // Folders are created first. If Dir.CreateDir throws, Add is never called and
                    // false is returned. BackUpJob.Add logs its own exceptions rather than
                    // throwing them.
                    Dir.CreateDir(backupjob.Path, backupjob.Dbs);
                }
                backupjob.Add();
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }
    }
}
