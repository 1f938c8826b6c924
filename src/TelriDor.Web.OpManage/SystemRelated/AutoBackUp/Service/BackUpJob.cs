/*
 * Manages SQL Server Agent backup jobs and a matching bookkeeping table, grasp_job, in the
 * FxMaster database. Add runs the msdb procedure fxs3_backupjob with the schedule and path
 * properties, reads the new job_id back from msdb..sysjobs by name, then inserts a grasp_job row
 * through RAdd. Del drops the Agent job and then soft-deletes its grasp_job row by name through
 * RDel. Get loads one grasp_job row into the properties by JobId, and GetList first makes sure
 * grasp_job and grasp_bak exist through RCrtTb. The properties are shared state, so callers set
 * JobName and the schedule fields before Add or Del, and JobId before Get.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Service
{
    /// <summary>
    /// Holds one job's settings as mutable properties; each database call opens its own context
    /// from the injected factory and disposes it when the call ends.
    /// </summary>
    public class BackUpJob:ITransientDependency
    {
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Only RCrtTb assigns this, using it as the variable for each of its two using blocks, so
        /// it holds the context that method opened last.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;

        public BackUpJob(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 系统配置：开启xp_cmdshell
        /// </summary>
        public void Confige()
        {
            // Advanced options are turned on first because xp_cmdshell is an advanced option; each
            // reconfigure with override applies the preceding change at once.
            string sql = "EXEC msdb..sp_configure 'show advanced options',1;reconfigure with override;exec msdb..sp_configure 'xp_cmdshell',1; reconfigure with override; ";

            using (var db = this.DbContextFacotry.Create())
            {
                CustomDapperExtensions.Execute(db, sql, null);
            }
        }
        /// <summary>
        /// 作业ID
        /// </summary>
        public string JobId { get; set; }
        /// <summary>
        /// 作业名称
        /// </summary>
        public string JobName { get; set; }

        /// <summary>
        /// 数据库名称
        /// </summary>
        public string Dbs { get; set; }

        /// <summary>
        /// 路径
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 文件扩展名
        /// </summary>
        public string Ext { get; set; }

        /// <summary>
        /// 小时
        /// </summary>
        public int H { get; set; }

        /// <summary>
        /// 分钟
        /// </summary>
        public int M { get; set; }

        /// <summary>
        /// 秒
        /// </summary>
        public int S { get; set; }

        /// <summary>
        /// 周期
        /// </summary>
        public int N { get; set; }

        /// <summary>
        /// 是否创建文件夹
        /// </summary>
        public int IsCrtDir { get; set; }

        /// <summary>
        /// 是否自动删除过期备份
        /// </summary>
        public int IsDel { get; set; }

        /// <summary>
        /// 判断是否存在JOB
        /// </summary>
        public bool Exists()
        {
            // The query returns one row when msdb has a job with this exact name and no row
            // otherwise.
            string sql = "SELECT 1 as num WHERE EXISTS(SELECT 1 FROM MSDB..SYSJOBS WHERE name=@name);";

            using (var db = this.DbContextFacotry.CreateFxMaster())
            {
                var dbParameters = new SqlDbParameters();
                dbParameters.Add("@name", JobName);

                if (CustomDapperExtensions.SelectFirstRow(db, sql, dbParameters) != null)
                {
                    return false;
                }


                return true;
            }
        }


        /// <summary>
        /// 删除JOB
        /// </summary>
        public void Del()
        {
            try
            {
                // @delete_unused_schedule=1 also removes the job's schedule when no other job uses
                // it.
                string sql = " EXEC MSDB..SP_DELETE_JOB @job_name=@name,@delete_unused_schedule=1 ";

                using (var db = this.DbContextFacotry.Create())
                {
                    var dbParameters = new SqlDbParameters();
                    dbParameters.Add("@name", JobName);
                    CustomDapperExtensions.Execute(db, sql, dbParameters);
                }

                // The grasp_job row is updated only after the Agent job is removed; RDel logs its
                // own errors without rethrowing, so a failed update does not make Del fail.
                RDel();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// 新建JOB
        /// </summary>
        public void Add()
        {
            try
            {
                // The arguments are positional, so their order must match the parameter list of
                // fxs3_backupjob, which CreateMsdbProc installs from an embedded script.
                string sql = " EXEC MSDB..fxs3_backupjob @jobname,@path,@dbs,@ext,@h,@m,@s,@n,@isCrtDir,@isDel,@masterDbName ";

                using (var db = this.DbContextFacotry.Create())
                {
                    var dbParameters = new SqlDbParameters();
                    dbParameters.Add("@jobname", JobName);
                    dbParameters.Add("@path", Path);
                    dbParameters.Add("@dbs", Dbs);
                    dbParameters.Add("@ext", Ext);
                    dbParameters.Add("@h", H);
                    dbParameters.Add("@m", M);
                    dbParameters.Add("@s", S);
                    dbParameters.Add("@n", N);
                    dbParameters.Add("@isCrtDir", IsCrtDir);
                    dbParameters.Add("@isDel", IsDel);
                    dbParameters.Add("@masterDbName",ConnectionUtils.GetFxMasterDBName);
                    CustomDapperExtensions.Execute(db, sql, dbParameters);
                }

                //获取JOBID
                sql = " SELECT job_id FROM msdb..sysjobs WHERE name=@name ";
                // The id is looked up by name, so the first sysjobs row with JobName supplies
                // JobId.
                using (var db = this.DbContextFacotry.Create())
                {
                    var dbParameters = new SqlDbParameters();
                    dbParameters.Add("@name", JobName);
                    JobId = System.Convert.ToString(CustomDapperExtensions.SelectFirstRow(db, sql, dbParameters)["job_id"]);
                }

                // RAdd needs JobId set by the lookup above because it stores it as the row's
                // jobid.
                RAdd();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// 获取JOB
        /// </summary>
        public void Get()
        {
            try
            {
                IHashObject obj = null;
                using (var db = this.DbContextFacotry.Create())
                {
                    StringBuilder strSQL = new StringBuilder();
                    strSQL.Append("SELECT jobid,name,path,dbs,ext,n,h,m,s,isdel,crtsubdir FROM ");
                    // Rows marked del=1 are excluded, so for a removed or unknown JobId no row
                    // comes back and the properties are left unchanged.
                    strSQL.AppendLine(ConnectionUtils.GetFxMasterDBName+"..grasp_job WHERE del<>1 AND jobid=@jobid");
                    var dbParameters = new SqlDbParameters();
                    dbParameters.Add("@jobid", JobId);
                    obj = CustomDapperExtensions.SelectFirstRow(db, strSQL.ToString(), dbParameters);
                }

                if (obj != null)
                {
                    this.Path = System.Convert.ToString(obj["path"]);
                    this.Dbs = System.Convert.ToString(obj["dbs"]);
                    this.Ext = System.Convert.ToString(obj["ext"]);
                    this.N = System.Convert.ToInt32(obj["n"]);
                    this.JobName = System.Convert.ToString(obj["name"]);
                    this.H = System.Convert.ToInt32(obj["h"]);
                    this.M = System.Convert.ToInt32(obj["m"]);
                    this.S = System.Convert.ToInt32(obj["s"]);
                    this.IsDel = System.Convert.ToInt32(obj["isdel"]);
                    this.IsCrtDir = System.Convert.ToInt32(obj["crtsubdir"]);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown; properties assigned before a failing
                // conversion keep their new values.
                Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// 获取JOB 列表数据
        /// </summary>
        public IHashObjectList GetList()
        {
            // Creates grasp_job and grasp_bak first when missing, so the query below can run
            // against a new FxMaster database.
            this.RCrtTb();

            StringBuilder strSQL = new StringBuilder();
            strSQL.Append(" SELECT a.jobid,a.name FROM ");
            // The inner join with msdb..sysjobs leaves out grasp_job rows whose Agent job no
            // longer exists; the most recently modified jobs come first.
            strSQL.AppendLine(ConnectionUtils.GetFxMasterDBName +"..grasp_job a JOIN MSDB..sysjobs b ON a.jobid=b.job_id WHERE a.del<>1  ORDER BY a.moddate DESC ");
            using (var db = this.DbContextFacotry.Create())
            {
                return CustomDapperExtensions.Select(db, strSQL.ToString());
            }
        }

        /// <summary>
        /// 创建MSDB数据库中的存储过程fxs3_backupjob
        /// </summary>
        public void CreateMsdbProc()
        {
            try
            {
                // Counts procedures named fxs3_backupjob in msdb; a count of zero means the
                // embedded script has to be run.
                string sql = "select COUNT( *) as num from dbo.sysobjects where id = object_id(N'[dbo].[fxs3_backupjob]') and OBJECTPROPERTY(id, N'IsProcedure') = 1";
                string connstr = ConnectionUtils.GetConnectionString("msdb");

                // The context is built from the msdb connection string, so both the check and the
                // script run in msdb.
                using (var db = this.DbContextFacotry.CreateDbContext(connstr))
                {
                    CustomDapperExtensions.SelectFirstRow(db, sql);
                    if (System.Convert.ToInt32(CustomDapperExtensions.SelectFirstRow(db, sql)["num"]) <= 0)
                    {
                        this.RunSql(db, "TelriDor.Web.OpManage.SystemRelated.AutoBackUp.fxs3_backupjob.sql");
                    }
                }
            }
            catch (Exception ex)
            {

                // Errors are logged and not rethrown, so a failed install does not stop the
                // caller.
                Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// 执行程序集中嵌入的SQL脚本
        /// </summary>
        /// <param name="helper"></param>
        /// <param name="file"></param>
        public void RunSql(IDbContext helper, string file)
        {
            string temp = string.Empty;
            // The name must be the full manifest resource name: the assembly's default namespace
            // plus the folder path and file name. GetManifestResourceStream returns null for a
            // name it does not find.
            using (Stream stream = Assembly.GetAssembly(typeof(BackUpJob)).GetManifestResourceStream(file))
            {
                if (stream != null)
                {
                    // Encoding.Default decodes the script with the platform's default encoding, so
                    // the embedded file must be saved in an encoding that matches.
                    using (StreamReader reader = new StreamReader(stream, Encoding.Default))
                    {
                        temp = reader.ReadToEnd();
                    }
                }
            }

            // Runs the whole script text on the caller's context, passing that context's current
            // transaction.
            CustomDapperExtensions.Execute(helper, temp, helper.Transaction);

        }

        /// <summary>
        /// 插入创建备份作业计划数据
        /// </summary>
        void RAdd()
        {
            try
            {
                using (var db = this.DbContextFacotry.Create())
                {
                    StringBuilder strSQL = new StringBuilder();
                    strSQL.Append("INSERT INTO ");
                    strSQL.AppendLine(ConnectionUtils.GetFxMasterDBName +"..grasp_job ");
                    // New rows start with del=0 and with crtdate and moddate set to the server's
                    // current time; crtsubdir stores IsCrtDir and isdel stores IsDel.
                    strSQL.AppendLine("(jobid,name,path,crtsubdir,n,h,m,s,dbs,ext,crtdate,moddate,del,isdel) VALUES(@jobid,@name,@path,@crtsubdir,@n,@h,@m,@s,@dbs,@ext,GETDATE(),GETDATE(),0,@isdel)");
                    var dbParameters = new SqlDbParameters();
                    dbParameters.Add("@jobid", JobId);
                    dbParameters.Add("@name", JobName);
                    dbParameters.Add("@path", Path);
                    dbParameters.Add("@crtsubdir", IsCrtDir);
                    dbParameters.Add("@n", N);
                    dbParameters.Add("@h", H);
                    dbParameters.Add("@m", M);
                    dbParameters.Add("@s", S);
                    dbParameters.Add("@dbs", Dbs);
                    dbParameters.Add("@ext", Ext);
                    dbParameters.Add("@isdel", IsDel);
                    CustomDapperExtensions.Execute(db, strSQL.ToString(), dbParameters);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw;
            }
        }


        /// <summary>
        /// 删除备份作业计划数据
        /// </summary>
        void RDel()
        {
            try
            {
                using (var db = this.DbContextFacotry.Create())
                {
                    StringBuilder strSQL = new StringBuilder();
                    strSQL.Append("UPDATE ");
                    // Matching by name marks every grasp_job row that has this name as deleted and
                    // refreshes moddate; the rows stay in the table.
                    strSQL.AppendLine(ConnectionUtils.GetFxMasterDBName +"..grasp_job SET del=1,moddate=GETDATE() WHERE name=@name ");
                    var dbParameters = new SqlDbParameters();
                    dbParameters.Add("@name", JobName);
                    CustomDapperExtensions.Execute(db, strSQL.ToString(), dbParameters);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only, so Del finishes even when this update fails.
                Logger.Error(ex.Message);
            }
        }


        /// <summary>
        /// 在FxMaster数据库中创建计划任务相关数据表grasp_bak和grasp_job
        /// </summary>
        public void RCrtTb()
        {
            try
            {
                // The USE prefix switches the fresh context to the FxMaster database, so
                // sys.objects is queried there and only user tables (type 'U') are counted.
                using (this.IDbContext = this.DbContextFacotry.Create())
                {
                    StringBuilder strSQL = new StringBuilder();
                    strSQL.Append("USE ");
                    strSQL.AppendLine(ConnectionUtils.GetFxMasterDBName + ";");
                    strSQL.AppendLine("SELECT COUNT(1) as num FROM sys.objects WHERE name='grasp_job' AND type='U';");

                    if (System.Convert.ToInt32(CustomDapperExtensions.SelectFirstRow(this.IDbContext, strSQL.ToString())["num"]) <= 0)
                    {
                        this.RunSql(this.IDbContext, "TelriDor.Web.OpManage.SystemRelated.AutoBackUp.grasp_job.sql"); //创建grasp_job作业计划数据表
                    }
                }

                // grasp_bak is checked on its own context, so it is created even when grasp_job
                // already exists.
                using (this.IDbContext = this.DbContextFacotry.Create())
                {
                    StringBuilder strSQL = new StringBuilder();
                    strSQL.Append("USE ");
                    strSQL.AppendLine(ConnectionUtils.GetFxMasterDBName + ";");
                    strSQL.AppendLine("SELECT COUNT(1) as num FROM sys.objects WHERE name='grasp_bak' AND type='U';");
                    if (System.Convert.ToInt32(CustomDapperExtensions.SelectFirstRow(this.IDbContext, strSQL.ToString())["num"]) <= 0)
                    {
                        this.RunSql(this.IDbContext, "TelriDor.Web.OpManage.SystemRelated.AutoBackUp.grasp_bak.sql"); //创建grasp_bak作业计划日志表
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so GetList still runs its query after a
                // failed check.
                Logger.Error(ex.Message);
            }
        }

    }
}
