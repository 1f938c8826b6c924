/*
 * Lists and removes device login bindings in Wlt_Sys_UserLoginBind for the account of the current
 * session database. Initialize prepares the database through InitS3DB and hands the page
 * parameters to PhoneUserLoginBindDataProvider, whose Query builds the list bound to Context.
 * GetPhoneUserLoginBind runs the same filtered query as a web method for a posted entity, and
 * UnbindPhoneUserLoginBind deletes one binding by SysID. Both query paths join employee tables in
 * the database named by SessionManager.DataBase. They filter by that database's AGUID from
 * FMD_AccountList, looked up by a private GetAccountInfo that each class repeats.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web;
using TelriDor.VelraLia.UIPage.Other;
using TelriDor.VelraLia.UIPage.PhotoMain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.VelraLia.UIPage.Register
{
    public class PhoneUserLoginBind : ParamsPagerController<PhoneUserLoginBindPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // InitS3DB.InitS3DBWeb runs on every page load, before the provider is created.
            InitS3DB init = new InitS3DB();
            init.InitS3DBWeb();
            this.Context["phoneuserloginbindlist"] = new PhoneUserLoginBindDataProvider(this.pageParams);
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetPhoneUserLoginBind(PhoneUserLoginBindEntity data)
        {
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
                {
                    string condition = "";
                    // SelectUser is a comma-separated ID list, and a null or empty value means no
                    // user filter. An empty item, such as the middle of "7,,9", becomes an
                    // empty-string parameter.
                    string[] selectUsers = string.IsNullOrEmpty(data.SelectUser) ? new string[0] : data.SelectUser.Split(',');
                    if (selectUsers.Length > 0)
                    {
                        List<string> userParams = new List<string>();
                        // Each ID gets its own parameter; for example, "7,9" yields "AND
                        // WSU.LoginID IN (@LoginID0,@LoginID1)" with @LoginID0=7 and @LoginID1=9.
                        for (int i = 0; i < selectUsers.Length; i++)
                        {
                            userParams.Add("@LoginID" + i);
                        }
                        condition += $@" AND WSU.LoginID IN ({string.Join(",", userParams)}) ";
                    }
                    if (!string.IsNullOrEmpty(data.DeviceID))
                    {
                        condition += $@" AND WSU.DeviceID LIKE @DeviceID ";
                    }
                    if (!string.IsNullOrEmpty(data.Mobile))
                    {
                        condition += $@" AND BEA.Mob LIKE @Mobile ";
                    }

                    string dataBase = SessionManager.DataBase;

                    SqlDbParameters dp = new SqlDbParameters();
                    for (int i = 0; i < selectUsers.Length; i++)
                    {
                        dp.Add("@LoginID" + i, selectUsers[i]);
                    }
                    // The LIKE parameters are always added, wrapped in % for a contains match, but
                    // they affect the query only when the matching condition was appended.
                    dp.Add("@DeviceID", "%"+data.DeviceID+"%");
                    dp.Add("@Mobile", "%" + data.Mobile + "%");
                    // ZTCode is the AGUID for the session database; with no session database or no
                    // FMD_AccountList row, it is an empty string.
                    dp.Add("@ZTCode",GetAccountInfo());
                    // The session database name is inserted into the SQL text in brackets, while
                    // the user filters go through parameters. CONVERT style 120 cut to 10
                    // characters gives LoginDate as yyyy-mm-dd.
                    string strSql = $@"SELECT WSU.SysID,BE.FullName,WSU.DeviceID,CONVERT(VARCHAR(10),WSU.LoginDate,120) LoginDate
                                                    FROM Wlt_Sys_UserLoginBind WSU
                                                    LEFT JOIN [{dataBase}].[dbo].[Sys_Loginuser] SL ON WSU.LoginID=SL.EID
                                                    LEFT JOIN [{dataBase}].[dbo].[Bas_Employee] BE ON BE.EID = SL.EID AND BE.Deleted='0'
                                                    LEFT JOIN [{dataBase}].[dbo].[Bas_Employee_Assist] BEA ON BEA.EID = BE.EID
                                                    WHERE 1=1 AND ZTCode=@ZTCode {condition} ";
                    return db.QueryDataTable(strSql, dp);
                }
            }
            catch (Exception ex)
            {
                // Failures are rethrown as a plain Exception carrying only the original message.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 取消绑定
        /// </summary>
        /// <param name="SysID"></param>
        /// <returns></returns>
        [WebMethod]
        public bool UnbindPhoneUserLoginBind(string SysID)
        {
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
                {
                    // An empty SysID returns false without running the delete; otherwise the
                    // method returns true only when at least one row is deleted.
                    if (!string.IsNullOrEmpty(SysID))
                    {
                        SqlDbParameters dp = new SqlDbParameters();
                        dp.Add("@SysID", SysID);
                        string strSql = $@" DELETE FROM dbo.Wlt_Sys_UserLoginBind WHERE SysID=@SysID ";
                        if (db.Execute( strSql, dp)>0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns the AGUID of the first FMD_AccountList row whose DBName equals the session
        /// database. It returns an empty string when there is no session database or no such row.
        /// </summary>
        private string GetAccountInfo()
        {
            string DataBaseCode = "";
            string DataBaseName = SessionManager.DataBase;

            if (string.IsNullOrWhiteSpace(DataBaseName))
            {
                return DataBaseCode;
            }
            using (var db = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
            {
                SqlDbParameters dp = new SqlDbParameters();
                dp.Add("@DBName", DataBaseName);
                DataTable dtAccount = db.QueryDataTable($@" SELECT AGUID, DBName, Used FROM dbo.FMD_AccountList WHERE DBName=@DBName ", dp);
                if (dtAccount.Rows.Count > 0)
                {
                    DataBaseCode = dtAccount.Rows[0]["AGUID"].ToString();
                }
                return DataBaseCode;
            }
        }
    }

    /// <summary>
    /// Posted filter for GetPhoneUserLoginBind. SelectUser has no default, so it may be null, which
    /// the query treats as no user filter.
    /// </summary>
    public class PhoneUserLoginBindEntity
    {
        /// <summary>
        /// 用户
        /// </summary>
        [JsonProperty("selectuser")]
        public string SelectUser { get; set; }

        /// <summary>
        /// 用户设备ID
        /// </summary>
        [JsonProperty("deviceid")]
        public string DeviceID { get; set; } = "";

        /// <summary>
        /// 手机号码
        /// </summary>
        [JsonProperty("mobile")]
        public string Mobile { get; set; } = "";
    }

    /// <summary>
    /// 分页查询参数
    /// </summary>
    [Serializable]
    public class PhoneUserLoginBindPageParam : PageBaseParams
    {
        /// <summary>
        /// 用户
        /// </summary>
        public string SelectUser { get; set; }

        /// <summary>
        /// 用户设备ID
        /// </summary>
        public string DeviceID { get; set; } = "";

        /// <summary>
        /// 手机号码
        /// </summary>
        public string Mobile { get; set; } = "";
    }

    /// <summary>
    /// 数据提供者
    /// </summary>
    [Serializable]
    public class PhoneUserLoginBindDataProvider : TelriDor.Web.Core.DataProviderQuery.MemoryDataProviderBase<PhoneUserLoginBindPageParam>
    {
        /// <summary>
        /// Passes the session connection-string getter and the page parameters to
        /// MemoryDataProviderBase; Query still opens its own CreateFxMaster context.
        /// </summary>
        public PhoneUserLoginBindDataProvider(PhoneUserLoginBindPageParam pageParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {
        }

        /// <summary>
        /// 执行查询得到数据集
        /// </summary>
        protected override DataTable Query()
        {
            // Uses the same filter, parameters and SQL as GetPhoneUserLoginBind but reads from
            // queryParams, so a change to one must be mirrored in the other.
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
                {
                    string condition = "";
                    // Once SetQueryParams has filled it, SelectUser is trimmed and never null, so
                    // an empty value skips the user filter.
                    string[] selectUsers = string.IsNullOrEmpty(queryParams.SelectUser) ? new string[0] : queryParams.SelectUser.Split(',');
                    if (selectUsers.Length > 0)
                    {
                        List<string> userParams = new List<string>();
                        for (int i = 0; i < selectUsers.Length; i++)
                        {
                            userParams.Add("@LoginID" + i);
                        }
                        condition += $@" AND WSU.LoginID IN ({string.Join(",", userParams)}) ";
                    }
                    if (!string.IsNullOrEmpty(queryParams.DeviceID))
                    {
                        condition += $@" AND WSU.DeviceID LIKE @DeviceID ";
                    }
                    if (!string.IsNullOrEmpty(queryParams.Mobile))
                    {
                        condition += $@" AND BEA.Mob LIKE @Mobile ";
                    }

                    string dataBase = SessionManager.DataBase;

                    SqlDbParameters dp = new SqlDbParameters();
                    for (int i = 0; i < selectUsers.Length; i++)
                    {
                        dp.Add("@LoginID" + i, selectUsers[i]);
                    }
                    dp.Add("@DeviceID", "%" + queryParams.DeviceID + "%");
                    dp.Add("@Mobile", "%" + queryParams.Mobile + "%");
                    // Uses this class's own copy of GetAccountInfo, identical to the page's.
                    dp.Add("@ZTCode", GetAccountInfo());
                    string strSql = $@"SELECT WSU.SysID,BE.FullName,WSU.DeviceID,CONVERT(VARCHAR(10),WSU.LoginDate,120) LoginDate
                                                    FROM Wlt_Sys_UserLoginBind WSU
                                                    LEFT JOIN [{dataBase}].[dbo].[Sys_Loginuser] SL ON WSU.LoginID=SL.EID
                                                    LEFT JOIN [{dataBase}].[dbo].[Bas_Employee] BE ON BE.EID = SL.EID AND BE.Deleted='0'
                                                    LEFT JOIN [{dataBase}].[dbo].[Bas_Employee_Assist] BEA ON BEA.EID = BE.EID
                                                    WHERE 1=1 AND ZTCode=@ZTCode {condition} ";
                    return db.QueryDataTable(strSql, dp);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 查询条件初始化
        /// </summary>
        /// <param name="pageParams"></param>
        public override void SetQueryParams(PhoneUserLoginBindPageParam pageParams)
        {
            // Each filter passes through AsEmptyIfNull and is trimmed, so outer spaces never reach
            // the LIKE patterns. Spaces inside SelectUser are kept; for example, "7, 9" leaves "
            // 9" as the second ID.
            queryParams.SelectUser = pageParams.SelectUser.AsEmptyIfNull().Trim();
            queryParams.DeviceID = pageParams.DeviceID.AsEmptyIfNull().Trim();
            queryParams.Mobile = pageParams.Mobile.AsEmptyIfNull().Trim();
        }

        /// <summary>
        /// Repeats the page's account lookup because the provider is a separate class and cannot
        /// call the page's private method.
        /// </summary>
        private string GetAccountInfo()
        {
            string DataBaseCode = "";
            string DataBaseName = SessionManager.DataBase;

            if (string.IsNullOrWhiteSpace(DataBaseName))
            {
                return DataBaseCode;
            }
            using (var db = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
            {
                SqlDbParameters dp = new SqlDbParameters();
                dp.Add("@DBName", DataBaseName);
                DataTable dtAccount = db.QueryDataTable($@" SELECT AGUID, DBName, Used FROM dbo.FMD_AccountList WHERE DBName=@DBName ", dp);
                if (dtAccount.Rows.Count > 0)
                {
                    DataBaseCode = dtAccount.Rows[0]["AGUID"].ToString();
                }
                return DataBaseCode;
            }
        }
    }
}
