/*
 * Backs the operator and permission management page. Initialize publishes what the page needs into
 * Context: the user group tree when groups are enabled, an operator data provider seeded with the
 * current EID, version and product flags, and one boolean per operator or permission action. The
 * web methods serve the page's actions: granting all rights, loading an operator's limits,
 * deleting groups, resetting passwords to a random value, removing operators with cache
 * invalidation and optional unbinding, and unbinding third-party logins. Each method opens its own
 * database context; methods that write begin their own transaction.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.DataValidate.SysManage;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Utils;
using TelriDor.Web.Logger;
using TelriDor.Web.OpManage.Core;
using TelriDor.Web.OpManage.Core.Dtos;
using TelriDor.Web.OpManage.Core.LoginCenterApi.Provider;
using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    public class UserLimitConfig : OperatorPage<UserLimitConfigPageAction>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The tree is rooted at parent -1 and reads GetUserGroup's name, id and parentid
            // columns. Without user groups the entry is null, and GetUserGroup is not called at
            // all.
            Context["UserGroup"] = UserConfigSetting.IfUseUserGroup ? new DbTreeDataSource(GetUserGroup(), "name", "id", "parentid", -1) : null;
            // The first operator list is queried with the logged-in operator's EID as Id and
            // searchFlag 0.
            OperatorLimitPageParam searchcondition = new OperatorLimitPageParam { Id = SessionManager.EID.ToString(), searchFlag = 0 };
            Context["OperatorDataSource"] = new OperatorLimitDataProvider(searchcondition);
            Context["showGroup"] = UserConfigSetting.IfUseUserGroup;
            Context["showUser"] = UserConfigSetting.IfUseUserGroup == true ? true : false;
            Context["isT9"] = VersionInfo.IsS9Version();
            Context["hasCtlBillRep"] = true;
            // True when ProdcutClassify is "1" or "999"; string.Compare returning 0 means an
            // exact, case-sensitive match.
            Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify == "1" || string.Compare(SysDataSetting.ProdcutClassify, "999") == 0;
            Context["UseWLT"] = CompanyConfigSettings.UseWLT;
            Context["isAdmin"] = SessionManager.IsAdmin;
            Context["UseApp"] = UserConfigSetting.IsUseApp;

            // Each entry below copies one LimitSetting flag into Context for the page to read.
            Context["operatorAdd"] = LimitSetting.LIMIT_OPERATOR_ADD;
            Context["operatorDelete"] = LimitSetting.LIMIT_OPERATOR_MODIFY;
            Context["operatorPwdModify"] = LimitSetting.LIMIT_OPERATOR_PSW_MODIFY;
            Context["resetPwd"] = LimitSetting.LIMIT_PSW_RESET;
            Context["UseProperty"] = LimitSetting.LIMIT_USER_ATTRIBUTE_SET;
            Context["LOGINTIMERANEG"] = LimitSetting.LIMIT_LOGINTIMERANEG_SET;


            //权限设置
            Context["operatorLimit"] = LimitSetting.LIMIT_OPERATOR_LIMIT_MODIFY || LimitSetting.LIMIT_FUNCTION_LIMIT_COPY;
            // operatorLimit above is the OR of these two flags; for example, modify false and copy
            // true still gives true, while the page also receives each flag separately.
            Context["operatorlimitfunction"] = LimitSetting.LIMIT_OPERATOR_LIMIT_MODIFY;
            Context["operatorlimitfunctioncopy"] = LimitSetting.LIMIT_FUNCTION_LIMIT_COPY;

            //数据权限
            Context["multiLevel"] = LimitSetting.LIMIT_MULTLEVEL_LIMIT_SET || LimitSetting.LIMIT_DATAJURISDICTION_COPY;
            // multiLevel above is likewise the OR of these two data permission flags.
            Context["multiLevelSet"] = LimitSetting.LIMIT_MULTLEVEL_LIMIT_SET;
            Context["multiLevelCopy"] = LimitSetting.LIMIT_DATAJURISDICTION_COPY;
            Context["LoginTimeRange"] = LimitSetting.LIMIT_LOGINTIMERANEG_SET;
            Context["isSass"] = MasterConfigSettings.IsSaas;
        }



        /// <summary>
        /// 获得操作员组，可以进行树形展示
        /// </summary>
        private DataTable GetUserGroup()
        {
            // Builds a flat parent/child table for the tree. It has a root node (id 0, parent -1),
            // two fixed branches (-2 for groups and -3 for ungrouped operators), and one leaf per
            // group and per ungrouped operator. Before building it, the method deletes the
            // Sys_LoginUserLimit rows of every ungrouped operator, so each load with groups
            // enabled also changes stored data.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = @"SELECT G._ID AS id,G.LimitGroupName AS name FROM Sys_LimitGroup G order by G.ShowOrder";
                var dt = context.QueryDataTable(sql);

                // Ungrouped operators are login users with no Sys_LimitGroupLoginuser row,
                // excluding employees whose TYPEID is '00001'.
                sql = string.Format(@"SELECT LU.EID AS id,E.FullName AS name FROM Bas_Employee E INNER JOIN Sys_LoginUser LU ON E.EID=LU.EID
                            WHERE LU.EID NOT IN (SELECT LG.EID FROM Sys_LimitGroupLoginuser LG) AND E.TYPEID<>'00001' order by LU.EID");

                var dt2 = context.QueryDataTable(sql);
                foreach (DataRow dr in dt2.Rows)
                {
                    // Runs once per ungrouped operator; each delete is a separate statement with
                    // no transaction, so rows already deleted stay deleted if a later one fails.
                    sql = @"delete Sys_LoginUserLimit where EID=@eid";
                    var deleteParams = new SqlDbParameters();
                    deleteParams.Add("@eid", dr["id"]);
                    context.QueryDataTable(sql, deleteParams);
                }
                var dt3 = new DataTable();

                DataColumn dc = new DataColumn();
                dc.ColumnName = "parentid";
                dc.DataType = typeof(int);
                dt3.Columns.Add(dc);

                dc = new DataColumn();
                dc.ColumnName = "id";
                // id is typed string, so Rows.Add converts the integer ids 0, -2 and -3 used
                // below.
                dc.DataType = typeof(string);
                dt3.Columns.Add(dc);

                dc = new DataColumn();
                dc.ColumnName = "name";
                dt3.Columns.Add(dc);

                // Column order is parentid, id, name, so this row has parent -1 and id 0.
                dt3.Rows.Add(-1, 0, "全部");
                dt3.Rows.Add(0, -2, "用户组");
                dt3.Rows.Add(0, -3, "未分组操作员");

                // Groups keep the ShowOrder order of the first query, and operators keep the EID
                // order of the second.
                foreach (DataRow dr in dt.Rows)
                {
                    dt3.Rows.Add(-2, dr["id"].ToString(), dr["name"].ToString());
                }

                foreach (DataRow dr in dt2.Rows)
                {
                    dt3.Rows.Add(-3, dr["id"].ToString(), dr["name"].ToString());
                }
                return dt3;
            }

        }

        [WebMethod]
        public int UpdateLimitGrantAll(int eid)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sqlParams = new SqlDbParameters();
                sqlParams.Add("@eid", eid);
                // Returns the hasallrights column of the first row that the GP_UpdateLimitGrantAll
                // procedure returns for this EID.
                return context.SelectFirstRow("GP_UpdateLimitGrantAll", sqlParams, null, null, CommandType.StoredProcedure).GetValue<int>("hasallrights");
            }
        }


        /// <summary>
        /// 取得当前操作员权限
        /// </summary>
        /// <param name="operatorid"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetOperatorLimit(string operatorid, int searchflag)
        {
            // Builds a new provider for each call and returns its QueryData for the given operator
            // id and search flag.
            OperatorLimitPageParam queryParm = new OperatorLimitPageParam();
            queryParm.Id = operatorid;
            queryParm.searchFlag = searchflag;

            var ds = new OperatorLimitDataProvider(queryParm);

            var t = ds.QueryData;

            return t;

        }

        /// <summary>
        /// 删除操作员组
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        [WebMethod]
        public bool DeleteUserGroup(int groupid)
        {

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parms = new SqlDbParameters();
                try
                {
                    // Any exception is logged and rolled back, then reported as false instead of
                    // being thrown; true is returned only after a commit without error.
                    var tran = context.BeginTransaction();
                    parms.Add("ID", groupid);
                    context.ExecuteReturnValueProcedure("Gp_DelLimitGroup", parms, tran);
                    if (context.HasBeginTransaction())
                    {
                        context.Commit();
                    }

                }
                catch (Exception em)
                {
                    if (context.HasBeginTransaction())
                    {
                        context.Rollback();
                    }
                    LogWrite.Exception(em);
                    return false;
                }
                return true;
            }

        }

        /// <summary>
        /// 获取随机数  
        /// 1个大写字母、1个小写字母，其余为数字
        /// </summary>
        /// <param name="len"></param>
        /// <returns></returns>
        public string GetRandomString(int len)
        {
            try
            {
                // The result has len characters: one uppercase letter, one lowercase letter, then
                // len - 2 digits. For example, len 8 gives a shape like Kq493012. If len is below
                // 2, the loop does not run and two letters are still returned.
                using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                {
                    StringBuilder builder = new StringBuilder();
                    // maxValue is exclusive, so 65 to 90 covers ASCII 'A' to 'Z', and 97 to 122
                    // below covers 'a' to 'z'.
                    char c1 = (char)NextRandom(random, 65, 91);
                    Char c2 = (Char)NextRandom(random, 97, 123);
                    builder.Append(c1);
                    builder.Append(c2);
                    for (int i = 0; i < len - 2; i++)
                    {
                        var ch = "0123456789"[NextRandom(random, 0, "0123456789".Length)];
                        builder.Append(ch);
                    }

                    return builder.ToString();
                }

            }
            catch (Exception)
            {
                // Any failure while generating yields a fixed fallback string instead of an
                // exception.
                return "er741963";
            }
        }

        /// <summary>
        /// 取得指定范围内的随机整数
        /// </summary>
        private static int NextRandom(RandomNumberGenerator random, int minValue, int maxValue)
        {
            // Reads four random bytes as an unsigned 32-bit value and reduces it modulo the range
            // width, giving minValue up to maxValue - 1. For example, minValue 0, maxValue 10 and
            // a draw of 4294967295 give 5. maxValue must exceed minValue, or the modulo divides by
            // zero.
            byte[] bytes = new byte[4];
            random.GetBytes(bytes);
            return minValue + (int)(BitConverter.ToUInt32(bytes, 0) % (uint)(maxValue - minValue));
        }

        /// <summary>
        /// 重制密码
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo ResertPassword(string etypeid)
        {
            // The plain password goes back to the caller on success, while only the GetCustomMD5
            // result is written to the database.
            string password = GetRandomString(8);//明文密码
            string encryPassword = JalviTec.Standard.Encrypt.md5.MD5Utils.GetCustomMD5(password);

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The subquery maps the employee typeid to its EID. If no employee matches, no row
                // is updated and success is still returned. If several match, the subquery fails
                // and the catch block returns an error.
                string sql = $@"UPDATE dbo.Sys_LoginUser SET [password] =@pwd WHERE eid=(select eid from Bas_Employee where typeid = @etypeid)";
                try
                {
                    var tran = context.BeginTransaction();
                    context.Execute(sql, new { pwd = encryPassword, etypeid = etypeid }, tran);
                    if (context.HasBeginTransaction())
                    {
                        context.Commit();
                    }
                    return new ResultInfo().ToSuccess(password);
                }
                catch (Exception ex)
                {
                    LogWrite.Exception(ex);
                    if (context.HasBeginTransaction())
                    {
                        context.Rollback();
                    }
                    // Failures are logged, rolled back and returned as an error result that
                    // carries the exception message.
                    return new ResultInfo().ToError(ex.Message);
                }

            }
        }
        /// <summary>
        /// 外部webmethod传递对象入口
        /// </summary>
        /// <param name="input"></param>
        /// <param name="isRetry"></param>
        /// <returns></returns>
        [WebMethod]
        public int RemoveOperator(ThirdUnBindingDto input, bool isRetry)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // OperatorConfigHelper.RemoveOperator receives this same context, so its
                    // writes fall under the transaction begun here.
                    context.BeginTransaction();
                    OperatorConfigHelper helper = new OperatorConfigHelper();
                    int result = helper.RemoveOperator(input.EID, context);
                    // A negative helper result skips the commit, the notification, the cache
                    // clearing and the unbinding, and is returned as is.
                    if (result >= 0)
                    {

                        if (UserConfigSetting.isallchannel)
                        {
                            //SDK
                            SendPostMessage SendSendPostMessage = new SendPostMessage();
                            SendSendPostMessage.QQDSendMessage(input.EID, "user", "delete", 0, 0, 0);
                        }
                        // The caches are cleared only after the commit, so later reads load the
                        // committed state; the user cache is cleared only for the removed EID.
                        context.Commit();
                        SysDataSetting.InvalidateCache();
                        UserConfigSetting.InvalidateCache();
                        LimitSetting.InvalidateUserCache(input.EID);

                        //解绑
                        if (!string.IsNullOrWhiteSpace(input.unionid))
                        {
                            // Unbinding runs after the commit and only when unionid is set. The
                            // current session's user code and name are written onto the input
                            // first, and the provider's result is not checked.
                            AccountApiProvider provider = new AccountApiProvider();
                            input.UserCode = SessionManager.UserCode;
                            input.UserName = SessionManager.UserName;
                            provider.UnBind(input);
                        }
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    LogWrite.Exception(ex);
                    if (context.HasBeginTransaction())
                    {
                        context.Rollback();
                    }
                    // Any exception is logged and reported to the page as -9999.
                    return -9999;
                }
            }
        }

        /// <summary>
        /// 判断url是否为空
        /// </summary>
        /// <returns></returns>
        bool CheckAppUrl()
        {
            // Returns true only when the first url for ApiUseID 3 is non-empty; no row, or a null
            // or empty url, returns false.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = @"select url from Api_Info where ApiUseID = 3";
                if (!string.IsNullOrEmpty(context.Query<string>(sql).FirstOrDefault()))
                {
                    return true;
                }
                return false;
            }
        }

        [WebMethod]
        public string GetAuditingName(int eid)
        {
            string result = string.Empty;
            try
            {
                // Delegates to OperatorConfigHelper.GetAuditingName; exceptions are logged and
                // rethrown unchanged.
                OperatorConfigHelper configHelper = new OperatorConfigHelper();
                return configHelper.GetAuditingName(eid);
            }
            catch (Exception ex)
            {
                LogWrite.Exception(ex);
                throw;
            }
        }
        /// <summary>
        /// 解除绑定
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public int UnBind(ThirdUnBindingDto input)
        {
            // The remote unbind runs first. On failure its message is logged at info level and -1
            // is returned without touching Bas_ThirdLogin.
            AccountApiProvider provider = new AccountApiProvider();
            ResultInfo resultInfo = provider.UnBind(input);
            if (!resultInfo.IsSuccess())
            {
                IocInstance.Log.Info(resultInfo.Msg);
                return -1;
            }

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parms = new SqlDbParameters();
                parms.Add("@eid", input.EID);
                parms.Add("@AGUID", input.AGUID);
                parms.Add("@unionid", input.unionid);
                // Returns the number of deleted rows, matching eid, AGUID and unionid together; it
                // is 0 when no binding row matches, even though the remote unbind succeeded.
                return context.Execute("delete Bas_ThirdLogin where eid=@eid and AGUID=@AGUID and unionid=@unionid", parms);
            }
        }

    }
}
