/*
 * Backs the database-cleanup page. It lists candidate databases from a stored procedure on the
 * master connection and manages SQL Server Agent maintenance plans in msdb. Saving a plan first
 * makes sure the helper procedures exist in msdb, creating them from SQL scripts embedded in this
 * assembly. It then calls AddAutoBackUP for a new plan or ModflyAutoBackUP for an existing one.
 * Reading a plan back goes through getPlanDataBases and getCommand, where the stored start time is
 * split into hour, minute and second. Every method opens and disposes its own context.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.OpManage.DBManagement.DataBaseCleanData.Dto;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using JalviTec.Standard.Encrypt.AES;

namespace TelriDor.Web.OpManage.DBManagement.DataBaseCleanData.Service
{
    /// <summary>
    /// 数据库整理服务
    /// </summary>
    public class DataBaseCleanDataService : ITransientDependency
    {

        protected IDbContextFactory DbContextFacotry { get; }
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public DataBaseCleanDataService(IDbContextFactory dbContextFacotry)
        {

            DbContextFacotry = dbContextFacotry;
        }
        /// <summary>
        /// 数据源
        /// </summary>
        /// <returns></returns>
        public List<DataBaseCleanDataDto> getDataSource()
        {
            List<DataBaseCleanDataDto> DataBaseCleanDataDtoList = new List<DataBaseCleanDataDto>();

            //数据库
            using (IDbContext idbContext = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                // The master context comes from the container, not from the injected factory.
                SqlDbParameters sqlParam = new SqlDbParameters();
                sqlParam.Add("@zttablename", "Sys_SysData");
                sqlParam.Add("@masterdb", ConnectionUtils.GetFxMasterDBName.ToString());
                sqlParam.Add("@version", VersionInfo.GetVersion.ToString());
                sqlParam.Add("@productType", VersionInfo.ProductTag.ToString());
                // Runs GP_RWXZTSelect with the system-data table name, master database name,
                // version and product tag; the name column of each returned row becomes one entry.
                IHashObjectList dbToBackup = idbContext.Select("GP_RWXZTSelect", sqlParam, null, null, CommandType.StoredProcedure);

                for (int i = 0; i < dbToBackup.Count; i++)
                {
                    // dbid stays null for every entry. An empty result gives an empty list, not
                    // null.
                    DataBaseCleanDataDtoList.Add(new DataBaseCleanDataDto()
                    {
                        dbid = null,
                        dbname = dbToBackup[i]["name"].ToString(),
                    });
                }


            }
            return DataBaseCleanDataDtoList;
        }

        /// <summary>
        /// 查询自动备份计划是否存在
        /// </summary>
        /// <param name="pdata"></param>
        /// <returns></returns>
        public bool AutoBackUpDataExists(IHashObject pdata)
        {
            using (IDbContext dbContext = DbContextFacotry.Create())
            {
                // Counts plans tagged as cleanup plans (user_defined_1 = 1 and user_defined_2 =
                // 'DataBaseClean') that are linked through sysdbmaintplan_jobs to an Agent job,
                // matched by plan name.
                StringBuilder strSql = new StringBuilder();
                strSql.Append(" use msdb ");
                strSql.Append(" select count(0) as num  from ");
                strSql.Append(" sysdbmaintplans p,sysdbmaintplan_jobs r,sysjobs j  ");
                strSql.Append(" where p.user_defined_1 = 1 and p.user_defined_2='DataBaseClean' ");
                strSql.Append(" and p.plan_id=r.plan_id and r.job_id=j.job_id  ");
                strSql.Append(" and p.plan_name=@PlanName");
                SqlDbParameters sqlParam = new SqlDbParameters();
                sqlParam.Add("@PlanName", pdata.GetValue<string>("PlanName"));
                IHashObject data = dbContext.SelectFirstRow(strSql.ToString(), sqlParam);
                int isexists = Convert.ToInt32(data["num"]);
                // Any count above zero, including several plans with the same name, reports true.
                return isexists > 0 ? true : false;
            }
        }

        /// <summary>
        /// 添加或修改自动备份计划
        /// </summary>
        /// <param name="pdata"></param>
        internal void AutoBackUpData(IHashObject pdata)
        {
            // One builder and one parameter set serve both the existence checks and the final
            // EXECUTE. The builder is cleared before the EXECUTE text is written, and parameters
            // are added only for the final call.
            StringBuilder strSql = new StringBuilder();
            SqlDbParameters sqlParam = new SqlDbParameters();

            using (IDbContext dbContext = DbContextFacotry.CreateFileConn("msdb"))
            {

                // InsertInfoJobAndPlan is ensured first on both branches, before either plan
                // procedure is created or called.
                CheckInsertPlan(dbContext);
                //check if exists then create
                if (pdata.GetValue<string>("planID", "") == "" && pdata.GetValue<string>("jobID", "") == "")
                {

                    // Both ids empty means a new plan, so AddAutoBackUP is ensured and then called
                    // with the plan name.
                    strSql.Append(" use msdb ");
                    strSql.Append(" select count(0) as num from sysobjects where id = object_id(N'AddAutoBackUP') ");
                    strSql.Append(" and OBJECTPROPERTY(id, N'IsProcedure') = 1 ");
                    int isexists = Convert.ToInt32(dbContext.SelectFirstRow(strSql.ToString())["num"]);
                    // A count of zero means the procedure is missing, so its script is read from
                    // resources and executed. Later calls find it and skip this step.
                    if (isexists <= 0)
                    {
                        string sp = " ";
                        sp += createAddBackUp();
                        dbContext.Execute(sp);

                    }
                    // Clears the existence query so that only the EXECUTE statement is sent next.
                    strSql.Remove(0, strSql.Length);
                    strSql.Append(" use msdb ");
                    strSql.Append(" EXECUTE AddAutoBackUP ");
                    strSql.Append(" @PlanName=@PlanName");
                    sqlParam.Add("@PlanName", Convert.ToString(pdata["PlanName"]));
                }
                else
                {
                    // Either id present means an edit, so ModflyAutoBackUP receives both ids and
                    // the plan name.
                    strSql.Append(" use msdb ");
                    strSql.Append(" select count(0) as num from sysobjects where id = object_id(N'ModflyAutoBackUP') ");
                    strSql.Append(" and OBJECTPROPERTY(id, N'IsProcedure') = 1 ");
                    int isexists = Convert.ToInt16(dbContext.SelectFirstRow(strSql.ToString())["num"]);
                    if (isexists <= 0)
                    {
                        string sp = " ";

                        sp += createModflyBackUp();
                        dbContext.Execute(sp);

                    }
                    strSql.Remove(0, strSql.Length);
                    strSql.Append(" use msdb ");
                    strSql.Append(" EXECUTE ModflyAutoBackUP ");
                    strSql.Append(" @planID=@planID");
                    strSql.Append(" ,@jobID=@jobID");
                    strSql.Append(" ,@PlanName=@PlanName");
                    sqlParam.Add("@planID", pdata.GetValue<string>("planID", ""));
                    sqlParam.Add("@jobID", pdata.GetValue<string>("jobID", ""));
                    sqlParam.Add("@PlanName", pdata.GetValue<string>("PlanName", ""));

                }
                // This tail is shared by both procedures; the leading commas continue the argument
                // list begun above.
                strSql.Append(" ,@Command=@Command");
                sqlParam.Add("@Command", pdata.GetValue<string>("Command", ""));
                // Schedule values are read as integers and written into the text directly, with
                // defaults when absent: 4 for Freq_Type, 8 for Freq_Relative_Interval and 1 for
                // all the others. Text values go through parameters.
                strSql.Append(" ,@Freq_Type=" + pdata.GetValue<int>("Freq_Type", 4) + "");
                strSql.Append(" ,@Freq_Interval =" + pdata.GetValue<int>("Freq_Interval", 1) + "");
                strSql.Append(" ,@Freq_SubDay_Type =" + pdata.GetValue<int>("Freq_SubDay_Type", 1) + "");
                strSql.Append(" ,@Freq_SubDay_Interval =" + pdata.GetValue<int>("Freq_SubDay_Interval", 1) + "");
                strSql.Append(" ,@Freq_Relative_Interval =" + pdata.GetValue<int>("Freq_Relative_Interval", 8) + "");
                strSql.Append(" ,@Freq_Recurrence_Factor =" + pdata.GetValue<int>("Freq_Recurrence_Factor", 1) + "");
                strSql.Append(" ,@StartDate =" + pdata.GetValue<int>("StartDate", 1) + "");
                strSql.Append(" ,@StartTime =" + pdata.GetValue<int>("StartTime", 1) + "");
                strSql.Append(" ,@MaxHistoryLine =" + pdata.GetValue<int>("MaxHistoryLine", 1) + "");
                strSql.Append(" ,@Databases =@Databases");
                strSql.Append(" ,@OpeType =@OpeType");
                // The input key is DataBase, and it is passed as the @Databases argument.
                sqlParam.Add("@Databases", pdata.GetValue<string>("DataBase", ""));
                sqlParam.Add("@OpeType", pdata.GetValue<string>("OpeType", ""));
                // Sends one batch that switches to msdb and runs the chosen procedure with all its
                // arguments.
                dbContext.Execute(strSql.ToString(), sqlParam);


            }
        }

        /// <summary>
        /// 查询计划数据库列表
        /// </summary>
        /// <param name="pdata"></param>
        /// <returns></returns>
        internal IHashObjectList getPlanDataBases(IHashObject pdata)
        {
            using (IDbContext dbContext = DbContextFacotry.Create())
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append(" use msdb ");
                // Every listed database comes back with bdid set to bit 1.
                strSql.Append(" select database_name as dbname,CAST(1  AS BIT) AS bdid  from sysdbmaintplan_databases ");
                strSql.Append(" where plan_id=@plan_id");
                SqlDbParameters sqlParam = new SqlDbParameters();
                sqlParam.Add("@plan_id", pdata.GetValue<string>("plan_id", ""));
                // Returns all rows for the plan; an unknown plan id gives no rows.
                return dbContext.Select(strSql.ToString(), sqlParam);
            }
        }
        /// <summary>
        /// 获取系统保存的命令
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        internal IHashObject getCommand(IHashObject data)
        {
            using (IDbContext dbContext = DbContextFacotry.Create())
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append(" use msdb ");
                // Joins the job's steps to its schedules and keeps the first row. That row gives
                // the command text, the last run time and date, and the schedule's start time.
                strSql.Append("select command,last_run_time,last_run_date ,active_start_time from sysjobsteps,sysschedules,sysjobschedules where sysjobsteps.job_id=sysjobschedules.job_id and sysschedules.schedule_id=sysjobschedules.schedule_id");
                strSql.Append(" and sysjobschedules.job_id=@job_id");
                SqlDbParameters jobParam = new SqlDbParameters();
                jobParam.Add("@job_id", data.GetValue<string>("job_id", ""));
                IHashObject hash = dbContext.SelectFirstRow(strSql.ToString(), jobParam);
                strSql.Remove(0, strSql.Length);
                strSql.Append(" use msdb ");
                strSql.Append(" select max_history_rows from sysdbmaintplans  ");
                strSql.Append(" where plan_id=@plan_id");
                SqlDbParameters planParam = new SqlDbParameters();
                planParam.Add("@plan_id", data.GetValue<string>("plan_id", ""));
                // Adds the plan's history limit to the same row under maxhistoryrows before the
                // start time is split.
                hash["maxhistoryrows"] = dbContext.SelectFirstRow(strSql.ToString(), planParam)["max_history_rows"];
                return Substring(hash);
            }
        }
        /// <summary>
        /// 将时分秒拆分开
        /// </summary>
        /// <param name="DataRow"></param>
        /// <returns></returns>
        private IHashObject Substring(IHashObject DataRow)
        {
            // active_start_time is split as HHMMSS. For 143025, Hour is 14, Minute is (143025 -
            // 140000) / 100 = 30, and Second is 143025 - 140000 - 3000 = 25.
            DataRow["Hour"] = DataRow.GetValue<int>("active_start_time", 0) / 10000;
            // Reads back the Hour just stored, and the next line reads Minute, so these three
            // assignments must stay in this order.
            DataRow["Minute"] = (DataRow.GetValue<int>("active_start_time", 0) - DataRow.GetValue<int>("Hour", 0) * 10000) / 100;
            DataRow["Second"] = DataRow.GetValue<int>("active_start_time", 0) - DataRow.GetValue<int>("Hour", 0) * 10000 - DataRow.GetValue<int>("Minute", 0) * 100;
            string command = DataRow.GetValue<string>("command", "");
            // The same row object passed in is modified and returned.
            return DataRow;
        }
        /// <summary>
        /// 生成ModflyAutoBackUP
        /// </summary>
        /// <returns></returns>
        private string createModflyBackUp()
        {
            string sqlString = "";
            var assembly = Assembly.GetAssembly(typeof(DataBaseCleanDataService));

            // The script is found by its full manifest resource name. If the name does not match,
            // GetManifestResourceStream returns null and the StreamReader constructor throws.
            using (var stream = assembly.GetManifestResourceStream(@"TelriDor.Web.OpManage.SystemRelated.AutoBackUp.ModflyAutoBackUP.sql"))
            using (var reader = new System.IO.StreamReader(stream, Encoding.Default))
            {
                // The script is decoded with Encoding.Default, so the embedded file's encoding
                // must match the system's default code page.
                sqlString = reader.ReadToEnd();
            }
            return sqlString;
        }
        /// <summary>
        /// 检查是否有必备插入的计划方法
        /// </summary>
        /// <param name="dbContext"></param>
        private void CheckInsertPlan(IDbContext dbContext)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" use msdb ");
            // Uses the same count-then-create pattern as the plan procedures to make sure
            // InsertInfoJobAndPlan exists in msdb.
            strSql.Append(" select count(0) as num from sysobjects where id = object_id(N'InsertInfoJobAndPlan') ");
            strSql.Append(" and OBJECTPROPERTY(id, N'IsProcedure') = 1 ");
            int isexists = Convert.ToInt32(dbContext.SelectFirstRow(strSql.ToString())["num"]);
            if (isexists <= 0)
            {
                string sp = " ";

                sp += createInsertInfoJobAndPlan();
                dbContext.Execute(sp);

            }
        }
        /// <summary>
        /// 生成AddAutoBackUP
        /// </summary>
        /// <returns></returns>
        private static string createAddBackUp()
        {
            string sqlString = "";
            var assembly = Assembly.GetAssembly(typeof(DataBaseCleanDataService));

            // Loads the AddAutoBackUP creation script that AutoBackUpData runs when the procedure
            // is missing.
            using (var stream = assembly.GetManifestResourceStream(@"TelriDor.Web.OpManage.SystemRelated.AutoBackUp.AddAutoBackUP.sql"))
            using (var reader = new System.IO.StreamReader(stream, Encoding.Default))
            {
                sqlString = reader.ReadToEnd();
            }
            return sqlString;
        }
        /// <summary>
        /// 生成创建是否有必备插入的计划方法
        /// </summary>
        private string createInsertInfoJobAndPlan()
        {


            string sqlString = "";
            var assembly = Assembly.GetAssembly(typeof(DataBaseCleanDataService));

            // Loads the InsertInfoJobAndPlan creation script that CheckInsertPlan runs when the
            // procedure is missing.
            using (var stream = assembly.GetManifestResourceStream(@"TelriDor.Web.OpManage.SystemRelated.AutoBackUp.InsertInfoJobAndPlan.sql"))
            using (var reader = new System.IO.StreamReader(stream, Encoding.Default))
            {
                sqlString = reader.ReadToEnd();
            }
            return sqlString;
        }
    }
}
