/*
 * Serves the page and AJAX methods that reverse an account opening (反开账). They show the opening
 * status, take a database backup and run the stored procedure that returns the books to the
 * initial-setup state. Initialize and GetAccountIniInfo both build the status text through
 * GetInfo, which hands off to GetSTypeIndependInfo when branches open independently. BackupData
 * and DisposeBackAccount call the AccountProvider in SaaS mode. Outside SaaS, BackupData writes a
 * native SQL Server backup file and DisposeBackAccount does nothing. Each method opens its own
 * database context from the IoC factory and disposes it before returning, so no connection is
 * shared between calls.
 */
namespace TelriDor.Web.BasicConfigModules.SysManage
{
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;

    using TelriDor.DbConnection;
    using TelriDor.Web.Config;
    using System;
    using System.IO;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.OpManage.Core.YunZTCenterApi.Dtos;
    using TelriDor.Web.Core;
    using TelriDor.Web.OpManage.Core.YunZTCenterApi.Provider;
    using TelriDor.PushMessageSDK;
    using Galbenia;
    using Galbenia.Logging;
    using System.Data.SqlClient;
    using JalviTec.ORM;
    using System.Data;
    using DbType = System.Data.DbType;

    public partial class BackCreateAccount : Page
    {
        /// <summary>
        /// Resolved from the IoC container when the page is constructed. BackupData's catch uses it
        /// for the full exception text, next to the static Log.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();

        /// <summary>
        /// Created once per page instance in the constructor and used only by the SaaS branches of
        /// BackupData and DisposeBackAccount.
        /// </summary>
        private AccountProvider _accountProvider;
        public BackCreateAccount()
        {
            _accountProvider= new AccountProvider();
        }

        public override void Initialize()
        {
            base.Initialize();
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Passing 1 for both flags means that, in independent-branch mode, the
                // business-system status is shown, because GetSTypeIndependInfo queries only when
                // ckBuisness is 1.
                Context["info"] = this.GetInfo(UserInfoSetting.SID, 1, 1, dc);
            }
            
            Context["mstypeid"] = UserInfoSetting.PublicManStyM;
            Context["usfullname"] = UserInfoSetting.SFullName;
            Context["usid"] = UserInfoSetting.SID;
            Context["SysIniDate"] = StypeMonthProcSetting.SysStartDate;
            Context["stypeCaption"] = UserConfigSetting.IfSType ? "请选择分支机构反开账" : "系统开账信息";
            Context["initialvisible"] = UserConfigSetting.Assets == 1;
            Context["acPanel"] = UserConfigSetting.isuseacsystem;
            Context["ifstype"] = UserConfigSetting.IfSType;

            // This method writes ifacsystem only to force it to false. When both settings are
            // true, the key is not set here at all.
            if(!UserConfigSetting.isuseacsystem || !UserConfigSetting.StypeIndependentOpen)
            {
                Context["ifacsystem"] = false;
            }
            Context["issaas"] = MasterConfigSettings.IsSaas;
        }

        [WebMethod, NeedSyncProxy]
        public string GetAccountIniInfo(int sid, int ckAccount, int ckBuisness)
        {
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return this.GetInfo(sid, ckAccount, ckBuisness,dc);
            }
        }

        [WebMethod, NeedSyncProxy]
        public bool IsSelfVerify(int sid)
        {
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var row = dc.SelectFirstRow($"SELECT VerifyID FROM Bas_SType WHERE SID={sid}");
                // A sid with no Bas_SType row counts as verifying for itself.
                if(row == null)
                {
                    return true;
                }
                // For example, sid 3 with VerifyID 3 gives true, and VerifyID 1 gives false.
                return row.GetValue<int>("verifyid") == sid;
            }
        }

        [WebMethod, NeedSyncProxy]
        public bool RelationSys(int sid)
        {
            // Returns false for every sid, and the parameter is not read.
            return false;
        }

        [WebMethod, NeedSyncProxy]
        public bool IsWebHostSepre()
        {
            // Compares the web server's machine name with the SQL Server host's. The != operator
            // is ordinal, so names that differ only in letter case also count as separate.
            // BackupData uses the answer to pick its error text.
            string ComputerName = System.Environment.GetEnvironmentVariable("ComputerName");
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = $"select  SERVERPROPERTY('MachineName') as machinename";
                var row = dc.QueryFirstOrDefault(sql);
                string sqlServerHostName = Convert.ToString(row.machinename);
                if (ComputerName != sqlServerHostName)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns a two-element array: 0 plus a result on success, or -1 plus a user message on
        /// any exception. In SaaS mode the result is the provider's BackAccount reply as JSON.
        /// Otherwise it is only the .bak file name, without the directory.
        /// </summary>
        [WebMethod, NeedSyncProxy]
        public object[] BackupData()
        {
                try
                {

                    using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        if (MasterConfigSettings.IsSaas)
                        {
                            // The company's full name is read from the FxMaster database by the
                            // session's CompanyID, and DBName is the session database.
                            // DisposeBackAccount builds the same model.
                            using (var fxdc = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
                            {
                                return new object[] {
                                        0, ((object)this._accountProvider.BackAccount(new BackAccountModel()
                                        {
                                            DBName = SessionManager.DataBase,
                                            CompanyName = fxdc.QueryFirstOrDefault<string>($"select fullname from FMD_Company where id={SessionManager.CompanyID}"),
                                            VerType = VersionInfo.ProductTag.ToString(),
                                            IsRecover=false
                                        })).ToJsonString()
                                    };
                            }
                        }
                        else
                        {
                            IHashObject obj1 = new HashObject();
                            obj1["databaseName"] = dc.Database;
                            string binPath = AppDomain.CurrentDomain.BaseDirectory;
                            // The split-and-rejoin loop appends a backslash after every segment,
                            // including the empty segment after a trailing separator. For C:\site\
                            // the pieces are C:, site and an empty one, so binPath becomes
                            // C:\site\\.
                            string[] arr = binPath.Split('\\');
                            binPath = "";
                            for (int i = 0; i < arr.Length; i++)
                            {
                                binPath += arr[i] + "\\";
                            }

                            if (!Directory.Exists(binPath + "Database"))
                            {
                                Directory.CreateDirectory(binPath + "Database");
                            }
                            DirectoryInfo dd = new DirectoryInfo(binPath);
                            // The .bak target is a DataBase folder under binPath's parent
                            // directory, and this method does not create that folder.
                            binPath = Path.Combine(dd.Parent.FullName, "DataBase");
                            // The stamp is year, month, day, hours, minutes and seconds. Two backups
                            // in the same second would therefore share a name and overwrite each
                            // other, because of FORMAT and INIT.
                            obj1["sPath"] = string.Format("{0}\\BackOk_{1}_{2}.bak", binPath, obj1["databaseName"].ToString(), DateTime.Now.ToString("yyyyMMddHHmmss"));
                                // The batch switches to the FxMaster database named by
                                // ConnectionUtils, then backs up dc.Database by name. BACKUP TO
                                // DISK resolves sPath on the SQL Server machine, not on the web
                                // server.
                                string fxMasterDBName = $"{ConnectionUtils.GetFxMasterDBName}";
                                var strSql = new System.Text.StringBuilder();
                                strSql.Append($" use {fxMasterDBName}  ");
                                strSql.Append(" backup database [");
                                // The fallback to today's date does not apply here, because
                                // databaseName was set above.
                                strSql.Append(obj1.GetValue("databaseName", DateTime.Today.ToString("yyyyMMdd")));
                                strSql.Append("] TO DISK ='");
                                strSql.Append(obj1.GetValue("sPath", ""));
                                strSql.Append("' WITH FORMAT ,INIT,NAME ='");
                                strSql.Append(obj1.GetValue("databaseName", DateTime.Today.ToString("yyyyMMdd")));
                                strSql.Append("'");
                                Log.Info(strSql.ToString());
                                dc.Execute(strSql.ToString());
                                // Only the last path segment goes back to the client, for example
                                // BackOk_<database>_<stamp>.bak.
                                string[] arr2 = obj1["sPath"].ToString().Split('\\');
                                return new object[] { 0, arr2[arr2.Length - 1] };
                          
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e.Message);
                this.Logger.Error($"反开账异常：{e}");
                // This opens a fresh context to choose between two messages that differ only in
                // the sentence about web and database servers being separated.
                if (this.IsWebHostSepre())
                {
                    string msg ="无法进行备份，当前系统的布署采用了Web服务器和数据库服务器分离,可能存在下列情况之一：\n\n1、备份路径错误；请检查安装软件目录下是否存在database文件夹；\n2、文件名是否正确； \n3、文件夹是否具有写入权限,若无权限，请添加文件夹NETWORK SERVICE权限。";
                    return new object[] { -1, msg };
                }
                else
                {
                    string msg = "无法进行备份，可能存在下列情况之一：\n\n1、备份路径错误；请检查安装软件目录下是否存在database文件夹；\n2、文件名是否正确； \n3、文件夹是否具有写入权限,若无权限，请添加文件夹NETWORK SERVICE权限。";
                    return new object[] { -1, msg };
                }
                }
        }

        [WebMethod]
        public object[] BackCreate(int sid, int ckaccount, int ckbusiness, int isbackup)
        {
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dc.BeginTransaction();
                try
                {
                    int result = 0;
                    string strmsg = string.Empty;
                    var param = new SqlDbParameters { };
                    param.Add("@OperatorId", SessionManager.EID);
                    param.Add("@sid", sid);
                    param.Add("@ckbusiness", ckbusiness);
                    param.Add("@ckaccount", ckaccount);
                    param.Add("@intBackUp", isbackup);
                    // These output parameters are read back from param after Execute returns.
                    param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    dc.Execute("Gp_BackIniAll", param, dc.Transaction, 3600, CommandType.StoredProcedure);

                    result = param.Get<int>("@intReturn");
                    strmsg = param.Get<string>("@strMsg");
                    // Any non-negative return commits, and a negative return rolls back. The three
                    // settings caches are cleared before Commit, so later reads of SysDataSetting,
                    // UserConfigSetting and StypeMonthProcSetting reload instead of serving
                    // pre-reversal values.
                    if (result >= 0)
                    {
                        SysDataSetting.InvalidateCache();
                        UserConfigSetting.InvalidateCache();
                        StypeMonthProcSetting.InvalidateCache();
                        dc.Commit();
                    }
                    else
                    {
                        dc.Rollback();
                    }
                    return new object[] { result, strmsg }; ;
                }
                catch (Exception e)
                {
                    // Exceptions are not thrown to the caller. They come back as -1 with the
                    // exception message after the rollback.
                    dc.Rollback();
                    return new object[] { -1, e.Message };
                }
            }
        }

        [WebMethod]
        public string DisposeBackAccount()
        {
            // Outside SaaS the empty string is returned. In SaaS the provider's DisposeBackAccount
            // reply is returned as JSON.
            if (MasterConfigSettings.IsSaas)
            {
                using (var fxdc = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
                {
                    return this._accountProvider.DisposeBackAccount(new BackAccountModel()
                    {
                        DBName = SessionManager.DataBase,
                        CompanyName = fxdc.QueryFirstOrDefault<string>($"select fullname from FMD_Company where id={SessionManager.CompanyID}"),
                        VerType = VersionInfo.ProductTag.ToString(),
                        IsRecover=false
                    })
                    .ToJsonString();
                }
            }
            else
            {
                return "";
            }
        }


        /// <summary>
        /// 获取期初信息
        /// </summary>
        /// <param name="sid">分支机构ID</param>
        /// <param name="ckAccount">是否建账</param>
        /// <param name="ckBusiness">是否业务</param>
        private string GetInfo(int sid, int ckAccount, int ckBuisness, IDbContext dbContext)
        {
            // Branch ID 00000 yields no status text.
            if (UserInfoSetting.StypeID == "00000")
            {
                return string.Empty;
            }

            // With independent branch opening, the ck flags decide what is reported. Otherwise
            // only sid is used.
            if (UserConfigSetting.StypeIndependentOpen)
            {
                return this.GetSTypeIndependInfo(sid, ckAccount, ckBuisness,dbContext);
            }

            string iniFlag;

            // ISNULL maps a null U.SID to 0, so sid 0 matches rows whose SID is null or 0.
            var flagRow = dbContext.SelectFirstRow("SELECT top 1 U.Value FROM Sys_SType_Config C," +
                                                   $"Sys_SType_UserConfig U WHERE C.ConfigNo = U.ConfigNo AND C.ConfigName = 'stypeinicanmodify' AND ISNULL(U.SID,0) = {sid}");
            if (flagRow == null)
            {
                iniFlag = string.Empty;
            }
            else
            {
                iniFlag = flagRow["value"].ToString();
            }

            string iniDate;
            // Style 120, cut to varchar(10), gives yyyy-mm-dd for the earliest month-processing
            // start date, which is shown as the opening date.
            var dataRow = dbContext.SelectFirstRow($"SELECT Convert(varchar(10),Min(StartDate),120) as StartDate FROM Sys_MonthProc WHERE SID = {sid}");
            if (dataRow == null)
            {
                iniDate = string.Empty;
            }
            else
            {
                iniDate = dataRow["startdate"].ToString();
            }


            string info;
            string caption = UserConfigSetting.IfSType ? "该分支机构" : "系统";
            // Only the flag value 1 counts as opened. Any other value, or a missing row, reports
            // the initial-setup state. For example, flag 1 with start date D gives the caption,
            // the opened-at text and D.
            if (iniFlag != string.Empty)
            {
                if (iniFlag == "1")
                {
                    info = caption + "已经开账，开账时间为：" + iniDate;
                }
                else
                {
                    info = caption + "处于期初建账状态";
                }
            }
            else
            {
                info = caption + "处于期初建账状态";
            }

            return info;
        }

        /// <summary>
        /// 分支机构反开账返回信息
        /// </summary>
        /// <param name="sid">分支机构</param>
        /// <param name="ckAccount">账务系统是否开账</param>
        /// <param name="ckBuisness">业务系统是否开账</param>
        /// <returns>提示信息</returns>
        private string GetSTypeIndependInfo(int sid, int ckAccount, int ckBuisness, IDbContext dbContext)
        {

            // Returns an empty string unless ckBuisness is 1.
            string iniFlag = string.Empty;
            string iniDate = string.Empty;
            string info = string.Empty;

            if (ckBuisness == 1)
            {
                var flagRow = dbContext.SelectFirstRow("SELECT top 1 U.Value FROM Sys_SType_Config C,Sys_SType_UserConfig U WHERE C.ConfigNo = U.ConfigNo AND C.ConfigName = 'stypeinicanmodify' AND ISNULL(U.SID,0) = " + sid);
                if (flagRow == null)
                {
                    iniFlag = string.Empty;
                }
                else
                {
                    iniFlag = flagRow["value"].ToString();
                }

                var dataRow = dbContext.SelectFirstRow($"SELECT Convert(varchar(10),Min(StartDate),120) as StartDate FROM Sys_MonthProc WHERE SID = {sid}");
                if (dataRow == null)
                {
                    iniDate = string.Empty;
                }
                else
                {
                    iniDate = dataRow["startdate"].ToString();
                }

                // caption stays empty, so every message from this method begins with a space
                // before the bracket.
                string caption = string.Empty;

                if (iniFlag != string.Empty)
                {
                    if (iniFlag == "1")
                    {
                        info = caption + " 【业务系统 已经开账 开账时间：" + iniDate + "】";
                    }
                    else
                    {
                        info = caption + " 【业务系统 期初建账 】";
                    }
                }
                else
                {
                    info = caption + " 【业务系统 期初建账 】";
                }
            }

            return info;
        }
    }
}
