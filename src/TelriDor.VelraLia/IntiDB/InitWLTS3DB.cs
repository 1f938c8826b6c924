/*
 * Prepares the master database when the type is first used, and applies embedded SQL scripts to a
 * named database on request. The static constructor creates the master schema from an embedded
 * script if the config table is missing. It then clears the login-bind table and makes sure a
 * company GUID row exists, logging and swallowing any failure. InitS3DBStart runs three embedded
 * scripts in order through InitData, each in its own transaction.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace TelriDor.VelraLia.IntiDB
{
    /// <summary>
    /// 维他命系统SaaS版的初始化数据库
    /// </summary>
    public class InitWLTS3DB
    {
        protected static IIocManager Manger;

        public static ILogger Logger { get; set; }
        /// <summary>
        /// Falls back to a NullLogger, which records nothing, when no ILogger is registered; the
        /// catch blocks log through the result.
        /// </summary>
        private static ILogger GetLog()
        {
            //自动解析ILloger对象，如果解析不到则赋值为NullLogger（不记录日志）
            if (Manger.IsRegistered<ILogger>())
            {
                return Manger.Resolve<ILogger>();
            }
            else
            {
                return new NullLogger();
            }
        }
        /// <summary>
        /// 初始化方法
        /// </summary>
        static InitWLTS3DB()
        {
            Manger = IocManager.Instance;
            // Logger is set before the try block so the catch below can log failures from the
            // database setup.
            Logger = GetLog();
            try
            {
                using (IDbContext db = Manger.Resolve<IDbContextFactory>().CreateFxMaster())
                {
                    // Counts user tables named Wlt_Sys_SysConfig; zero means the master schema is
                    // absent, so the embedded install script runs.
                    string dbSql = "SELECT COUNT(*) as count FROM sysobjects WHERE ID = object_id(N'Wlt_Sys_SysConfig') and OBJECTPROPERTY(id, N'IsUserTable') = 1";
                    if (int.Parse(db.SelectFirstRow(dbSql).GetValue<string>("count")) == 0)
                    {
                        //得到一个程序集
                        Assembly Asmb = Assembly.GetExecutingAssembly();
                        //资源名称
                        string strName = Asmb.GetName().Name + ".IntiDB.NewInstall_Script_FxMasterDB.sql";
                        //加载资源内容
                        using (Stream Strm = Asmb.GetManifestResourceStream(strName))
                        {
                            // The script is decoded with the system default encoding and split on
                            // GO with a whitespace character on each side, case-sensitively. For
                            // example, "A\nGO\nB" gives batches A and B, but a lowercase go, or a
                            // GO at the very start or end, does not split.
                            byte[] Bytes = new byte[Strm.Length];
                            ////将流读入到字节数组中
                            Strm.Read(Bytes, 0, (int)Strm.Length);
                            ////得到字符串形式的SQL语句
                            string ss = Encoding.Default.GetString(Bytes);
                            //按GO拆分SQL语句
                            string[] sqlitems = Regex.Split(ss, @"\sGO\s");
                            //遍历得到的SQL语句
                            foreach (string item in sqlitems)
                            {
                                if (item.Trim().Length > 0)
                                {
                                    db.Execute(item.ToString());
                                }
                            }
                        }
                    }

                    // Runs whenever the type initializes, even when the schema already exists,
                    // removing every row of Wlt_Sys_UserLoginBind.
                    dbSql = "DELETE FROM [Wlt_Sys_UserLoginBind]";
                    db.Execute(dbSql);
                    //如果不存在公司GUID，则自动生成一个GUID赋值
                    dbSql = string.Format(@"
                        IF NOT EXISTS(SELECT 1 FROM Wlt_Sys_SysConfig WHERE ConfigKey='CompanyGUID' AND CoID='MainCompany')
                        BEGIN
                        INSERT INTO dbo.Wlt_Sys_SysConfig(CoID,ConfigKey,ConfigValue,Comment)
                        SELECT 'MainCompany','CompanyGUID',NEWID(),''
                        END
                    ");
                    // Inserts a new GUID for MainCompany only when none exists, so a stored value
                    // survives later runs.
                    db.Execute(dbSql);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so type initialization completes even if the
                // database work failed.
                Logger.Error(ex.ToString());
            }
        }
        /// <summary>
        /// 初始化数据库
        /// </summary>
        public static void InitFxDBStart()
        {
        }

        /// <summary>
        /// 初始化数据库
        /// </summary>
        public static void InitS3DBStart(string DBName)
        {
            // The scripts run in this order, each committed before the next starts. A failure
            // stops the remaining scripts and is logged, not rethrown, while scripts already
            // committed stay applied.
            try
            {
                Assembly Asmb = Assembly.GetExecutingAssembly();
                //newinstall
                var NewInstall_Script = ".IntiDB.NewInstall_Script.sql";
                InitData(DBName, Asmb, NewInstall_Script);

                //initdata
                var Initialize_Script = ".IntiDB.Initialize_Script.sql";
                var Initialize_SqlProcedure = ".IntiDB.Initialize_SqlProcedure.sql";

                InitData(DBName, Asmb, Initialize_Script);
                InitData(DBName, Asmb, Initialize_SqlProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        private static void InitData(string DBName, Assembly Asmb, string strName)
        {
            using (IDbContext db = Manger.Resolve<IDbContextFactory>().CreateString(DBName))
            {
                try
                {
                    // Every batch of the script runs in this one transaction, so a failing batch
                    // rolls back the whole script.
                    var tran = db.BeginTransaction();

                    string Name = Asmb.GetName().Name + strName;
                    ////加载资源内容
                    using (Stream Strm = Asmb.GetManifestResourceStream(Name))
                    {
                        byte[] Bytes = new byte[Strm.Length];
                        ////将流读入到字节数组中
                        Strm.Read(Bytes, 0, (int)Strm.Length);
                        ////得到字符串形式的SQL语句
                        string ss = Encoding.Default.GetString(Bytes);
                        //按GO拆分SQL语句
                        string[] sqlitems = Regex.Split(ss, @"\sGO\s");
                        //遍历得到的SQL语句
                        foreach (string item in sqlitems)
                        {
                            if (item.Trim().Length > 0)
                            {
                                db.Execute(item.ToString(), null, tran);
                            }
                        }
                    }
                    db.Commit();
                }
                catch (Exception)
                {
                    // Rolls back only if a transaction was started, then rethrows so InitS3DBStart
                    // skips the remaining scripts.
                    if (db.HasBeginTransaction())
                    {
                        db.Rollback();
                    }
                    throw;
                }
            }
        }
    }
}
