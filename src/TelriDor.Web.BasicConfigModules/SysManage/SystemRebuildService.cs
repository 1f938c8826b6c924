/*
 * Serves the system rebuild page and its database backup actions. Initialize fills the page
 * context from settings and page parameters. doRebuild forwards the rebuild switches to the
 * GP_SystemRebuild stored procedure inside one transaction and, after committing, drops four
 * cached setting groups so later reads see the rebuilt data. backupData either hands the backup to
 * the account provider on SaaS deployments, returning its JSON, or runs a SQL BACKUP DATABASE
 * itself and returns the backup's file name. Inside backupData, IsWebHostSep only decides which
 * error text a failed backup raises; DisposeBackAccount is the SaaS-only provider call built from
 * the same model.
 */
namespace TelriDor.Web.BasicConfigModules.SysManage
{
    using Galbenia;
    using Galbenia.Configuration;
    using Galbenia.Logging;
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using TelriDor.DbConnection;
    using TelriDor.Versions;
    using TelriDor.Web.BasicConfigModules.Common.BackupDatabase;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Logger;
    using TelriDor.Web.OpManage.Core.YunZTCenterApi.Dtos;
    using TelriDor.Web.OpManage.Core.YunZTCenterApi.Provider;
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Text;
    using JalviTec.ORM;

    public class SystemRebuildService : ParamsPagerController<SystemRebuildParam>
    {
        /// <summary>
        /// Evaluated once, when the class is first initialised. The default argument reads
        /// HttpContext.Current.Request even when the setting exists, so that first use must happen
        /// during a web request.
        /// </summary>
        internal static string FilePath = AppSettings.GetString("UploadFilePath", System.Web.HttpContext.Current.Request.PhysicalApplicationPath + @"UploadFiles\AttachFiles\");

        /// <summary>
        /// Created per controller instance. Only the SaaS paths of backupData and
        /// DisposeBackAccount use it.
        /// </summary>
        private AccountProvider _accountProvider;

        public SystemRebuildService()
        {
            _accountProvider = new AccountProvider();
        }

        public override void Initialize()
        {
            base.Initialize();
            base.Context["IfAverageCostPrice"] = UserConfigSetting.AverageCostPrice;
            // "isshowlog" is published inverted: it is true when the page was opened for
            // rebuilding rather than for the log query.
            base.Context["title"] = base.pageParams.IsShowLog ? "系统重建日志查询" : "系统重建";
            base.Context["isshowlog"] = !base.pageParams.IsShowLog;
            // True only for the setting values "1" and "999"; any other value, including null,
            // gives false.
            base.Context["ProdcutClassify"] = (SysDataSetting.ProdcutClassify == "1") || (SysDataSetting.ProdcutClassify == "999");
            base.Context["issaas"] = MasterConfigSettings.IsSaas;
        }

        /// <summary>
        /// Returns 1 after a successful run and commit, or -1 after any exception, which is logged
        /// and rolled back. The lock covers only this controller object, so it serialises calls
        /// that share the instance, not calls on separate instances.
        /// </summary>
        [WebMethod]
        public int doRebuild(SystemRebuildParam systemRebuild)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Each parameter name must match a parameter of GP_SystemRebuild. The user's EID
                // is sent along with the switches.
                SqlDbParameters parameters = new SqlDbParameters();
                lock (this)
                {
                    IDbTransaction tran;
                    tran = context.BeginTransaction();
                    try
                    {
                        parameters.Add("@etypeID", SessionManager.EID);
                        parameters.Add("@bRebulidIni", systemRebuild.cInit);
                        parameters.Add("@bRebulidDraft", systemRebuild.cDraft);
                        parameters.Add("@bitRecPrice", systemRebuild.chkRecPrice);
                        parameters.Add("@bitEventLog", systemRebuild.chkEventLog);
                        parameters.Add("@bitPriceTrack", systemRebuild.chkPriceTrack);
                        parameters.Add("@clearptyperecord", systemRebuild.clearPTypeRecord);
                        parameters.Add("@bitRecSalePrice", systemRebuild.chkRecSalePrice);
                        parameters.Add("@bitMessage", systemRebuild.chkClearMessage);
                        parameters.Add("@bitPosdata", systemRebuild.chkClearPosdata);
                        parameters.Add("@bitRecSTypeBuyPrice", systemRebuild.chkStyperecBuyPrice);
                        parameters.Add("@bitRecSTypeSalePrice", systemRebuild.chkStyperecSalePrice);
                        parameters.Add("@bitSTypePriceTrack", systemRebuild.chkStypePriceTrack);
                        parameters.Add("@clearauditflow", systemRebuild.ClearAuditFlow);
                        parameters.Add("@clearStopOrder", systemRebuild.ClearStopOrder);
                        parameters.Add("@clearCompleteOrder", systemRebuild.ClearCompleteOrder);
                        parameters.Add("@clearAllOrder", systemRebuild.ClearAllOrder);
                        parameters.Add("@cleanauditingsettings", systemRebuild.CleanAuditingSettings);
                        parameters.Add("@cleanreadmessage", systemRebuild.CleanReadMessages);
                        parameters.Add("@cleanunreadmessage", systemRebuild.CleanUnReadMessages);
                        parameters.Add("@cleanfirstbuytime", systemRebuild.CleanFirstBuyTime);
                        parameters.Add("@clearStopAllotRequestBill", systemRebuild.ClearStopAllotRequestBill);
                        parameters.Add("@clearDoneAllotRequestBill", systemRebuild.ClearDoneAllotRequestBill);
                        parameters.Add("@clearEntireAllotRequestBill", systemRebuild.ClearEntireAllotRequestBill);
                        parameters.Add("@clearHandMadeInvoice", systemRebuild.ClearHandMadeInvoice);
                        parameters.Add("@intBackUp", systemRebuild.cboxBackUp);
                        parameters.Add("@clearDoneMRPBill", systemRebuild.ClearDoneMRPBill);
                        parameters.Add("@clearStopMRPBill", systemRebuild.ClearStopMRPBill);
                        parameters.Add("@clearEntireMRPBill", systemRebuild.ClearEntireMRPBill);
                        parameters.Add("@clearDoneSelfMadePlanBill", systemRebuild.ClearDoneSelfMadePlanBill);
                        parameters.Add("@clearStopSelfMadePlanBill", systemRebuild.ClearStopSelfMadePlanBill);
                        parameters.Add("@clearEntireSelfMadePlanBill", systemRebuild.ClearEntireSelfMadePlanBill);
                        parameters.Add("@clearDoneSelfMadeTaskBill", systemRebuild.ClearDoneSelfMadeTaskBill);
                        parameters.Add("@clearStopSelfMadeTaskBill", systemRebuild.ClearStopSelfMadeTaskBill);
                        parameters.Add("@clearEntireSelfMadeTaskBill", systemRebuild.ClearEntireSelfMadeTaskBill);
                        parameters.Add("@clearDoneSubcontractPlanBill", systemRebuild.ClearDoneSubcontractPlanBill);
                        parameters.Add("@clearStopSubcontractPlanBill", systemRebuild.ClearStopSubcontractPlanBill);
                        parameters.Add("@clearEntireSubcontractPlanBill", systemRebuild.ClearEntireSubcontractPlanBill);
                        parameters.Add("@clearDoneSubcontractTaskBill", systemRebuild.ClearDoneSubcontractTaskBill);
                        parameters.Add("@clearStopSubcontractTaskBill", systemRebuild.ClearStopSubcontractTaskBill);
                        parameters.Add("@clearEntireSubcontractTaskBill", systemRebuild.ClearEntireSubcontractTaskBill);
                        parameters.Add("@cleardonerequestbill", systemRebuild.ClearDoneRequestBill);
                        parameters.Add("@cleardoneaskpricebill", systemRebuild.ClearDoneAskPriceBill);
                        parameters.Add("@cleardonepriceresponsebill", systemRebuild.ClearDonePriceResponseBill);
                        parameters.Add("@clearstoprequestbill", systemRebuild.ClearStopRequestBill);
                        parameters.Add("@clearstopaskpricebill", systemRebuild.ClearStopAskPriceBill);
                        parameters.Add("@clearstoppriceresponsebill", systemRebuild.ClearStopPriceResponseBill);
                        parameters.Add("@clearallrequestbill", systemRebuild.ClearAllRequestBill);
                        parameters.Add("@clearallaskpricebill", systemRebuild.ClearAllAskPriceBill);
                        parameters.Add("@clearallpriceresponsebill", systemRebuild.ClearAllPriceResponseBill);
                        parameters.Add("@clearticket", systemRebuild.ClearTicket);
                        // The procedure runs inside tran, so everything it does commits or rolls
                        // back as one unit.
                        context.ExecuteReturnValueProcedure("GP_SystemRebuild", parameters, tran, 999);
                        // The commit is guarded so it runs only while the context still reports an
                        // open transaction.
                        if (context.HasBeginTransaction())
                        {
                            context.Commit();
                        }

                        // Runs only after the procedure succeeded. The rebuild can change stored
                        // settings, and these caches would otherwise keep serving the old values.
                        UserConfigSetting.InvalidateCache();
                        SysDataSetting.InvalidateCache();
                        DigitConfigSetting.InvalidateCache();
                        StypeMonthProcSetting.InvalidateCache();

                        return 1;
                    }
                    catch (Exception e)
                    {
                        if (context.HasBeginTransaction())
                        {
                            context.Rollback();
                        }
                        LogWrite.Exception(e);
                        // Callers get no exception details, only -1. The cause is in the exception
                        // log.
                        return -1;
                    }
                }
            }
        }

        [WebMethod]
        public bool IsWebHostSepre()
        {
            return BackupDatabaseProvider.IsWebHostSepre();
        }//升级后新增代码自加的判断是否分离的方法

        /// <summary>
        /// Returns either the JSON result of the provider on SaaS or the bare file name of the
        /// backup. Any failure, including one on the SaaS path, reaches the catch below.
        /// </summary>
        [WebMethod]
        public string backupData()
        {
            string destFileName;

            try
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    if (MasterConfigSettings.IsSaas)
                    {
                        // The company full name comes from the master database by session company
                        // id. QueryFirstOrDefault leaves it null when no row matches.
                        using (var mastercontext = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
                        {
                            return _accountProvider.BackAccount(new BackAccountModel
                            {
                                DBName = SessionManager.DataBase,
                                CompanyName = mastercontext.QueryFirstOrDefault<string>("select fullname from FMD_Company where id=@id", new { id = SessionManager.CompanyID }),
                                VerType = VersionInfo.ProductTag.ToString(),
                                IsRecover = false

                            }).ToJsonString(useUtcTime: false);
                        }
                    }

                    IHashObject parameters = new HashObject();
                    parameters["databaseName"] = context.Database;
                    string addr = AppDomain.CurrentDomain.BaseDirectory;//区分是布署一体还是分离  相应的，分布式部分的代码根据服务器的来取，只针对备份所使用到的数据库路径和Booking文件夹路径的代码

                    // Rejoining adds a backslash after every segment, including the empty one
                    // after a trailing separator. So "C:\App\web\" becomes "C:\App\web\\".
                    string[] arr1 = addr.Split('\\');
                    addr = "";
                    for (int i = 0; i < arr1.Length; i++)
                    {
                        addr += (arr1[i] + "\\");
                    }
                    // This folder sits inside the application directory. The backup below is
                    // written to a DataBase folder under the parent directory instead, which must
                    // already exist.
                    if (!Directory.Exists(addr + @"Database"))
                    {
                        Directory.CreateDirectory(addr + @"Database");
                    }

                    DirectoryInfo @base = new DirectoryInfo(addr);
                    // BACKUP DATABASE resolves this path on the database server's machine. When
                    // the web and database servers differ, the folder must exist there and the
                    // server's account must be able to write to it.
                    addr = Path.Combine(@base.Parent.FullName, @"DataBase");
                    // The timestamp is year, month, day, hours, minutes and seconds, so only two
                    // backups in the same second share a name, and WITH FORMAT,INIT overwrites the
                    // earlier file.
                    parameters["sPath"] = string.Format("{0}\\ReBuild_{1}_{2}.bak", addr, parameters["databaseName"].ToString(), DateTime.Now.ToString("yyyyMMddHHmmss"));

                    StringBuilder builder = new StringBuilder();
                    var connStr = ConnectionUtils.GetFxMasterDBName.ToString();
                    // The statement switches to the database named by
                    // ConnectionUtils.GetFxMasterDBName before backing up. The database name and
                    // path go in as SQL parameters, not as text.
                    builder.Append(" use " + connStr + "  ");
                    builder.Append(" backup database @databaseName TO DISK = @sPath WITH FORMAT ,INIT,NAME = @databaseName");
                    // Logs only the statement text; the parameter values are not part of it.
                    Log.Info(builder.ToString());
                    // The fallbacks passed to GetValue apply only if a key is absent, and both
                    // keys were set above.
                    context.Execute(builder.ToString(), new
                    {
                        databaseName = parameters.GetValue<string>("databaseName", DateTime.Today.ToString("yyyyMMdd")),
                        sPath = parameters.GetValue<string>("sPath", "")
                    });
                    // Only the last path segment is returned, for example
                    // "ReBuild_<db>_<yyyyMMddHHmmss>.bak", not the server-side directory.
                    string[] strArray = parameters["sPath"].ToString().Split('\\');
                    destFileName = strArray[strArray.Length - 1];
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the new exception carries no inner exception.
                // The original details survive only in this log entry.
                Log.Error(ex.Message);
                // IsWebHostSep returns false when the machine names differ, which selects the
                // message that mentions separated web and database servers.
                if (!IsWebHostSep())
                {
                    throw new Exception("无法进行备份，当前系统的布署采用了Web服务器和数据库服务器分离,可能存在下列情况之一：\n\n" +
                       "1、备份路径错误；请检查安装软件目录下是否存在database文件夹；\n2、文件名是否正确； \n3、文件夹是否具有写入权限,若无权限，请添加文件夹NETWORK SERVICE权限；");
                }
                else
                {
                    throw new Exception("无法进行备份，可能存在下列情况之一：\n\n" +
                        "1、备份路径错误；请检查安装软件目录下是否存在database文件夹；\n2、文件名是否正确； \n3、文件夹是否具有写入权限,若无权限，请添加文件夹NETWORK SERVICE权限；");
                }
            }
            return destFileName;
        }
        /// <summary>
        /// Returns true only when the web server's ComputerName environment variable equals
        /// SERVERPROPERTY('MachineName') of the connected SQL Server. The comparison is ordinal and
        /// case-sensitive, and a missing variable gives false.
        /// </summary>
        [WebMethod]
        public bool IsWebHostSep()
        {
            //备份使用的服务器，是安装软件的服务器
            string serverName = Environment.GetEnvironmentVariable("ComputerName");
            //获取数据库服务器的计算机名
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = @"select  SERVERPROPERTY('MachineName')";
                string dbServer = Convert.ToString(context.ExecuteScalar<string>(sql));
                if (serverName == dbServer)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Builds the same account model as the SaaS branch of backupData and returns the
        /// provider's result as JSON. Outside SaaS it does nothing and returns an empty string.
        /// </summary>
        [WebMethod]
        public string DisposeBackAccount()
        {
            if (MasterConfigSettings.IsSaas)
            {
                using (var mastercontext = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
                {
                    return _accountProvider.DisposeBackAccount(new BackAccountModel
                    {
                        DBName = SessionManager.DataBase,

                        CompanyName = mastercontext.QueryFirstOrDefault<string>("select fullname from FMD_Company where id=@id", new { id = SessionManager.CompanyID }),
                        VerType = VersionInfo.ProductTag.ToString(),
                        IsRecover = false

                    }).ToJsonString(useUtcTime: false);
                }
            }
            return "";
        }
    }
}
