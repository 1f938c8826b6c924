/*
 * Unlocks a locked screen for the signed-in operator. LockScreen reads the operator's stored
 * password hash, system flag and user code by the session's EID, then compares the hash with the
 * hashed input. For operators who are not system users it then runs every registered login
 * validator. Last, it clears the session's lock marker. Failures come back as a false tuple
 * carrying a message rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using Galbenia.Web.Script.UI.Configurations;
using Galbenia.Web.Common;
using Galbenia.Web.UI.Grid.Formula;
using System.Data;
using TelriDor.Web.Core.GalbeniaImplementaction;
using Galbenia.Web.Printer;
using TelriDor.Web.Accounts;
using Galbenia.Web.UI.Grid;
using Galbenia.Web.UI;

using TelriDor.Web.Core.Operator;
using TelriDor.Web.BillPublicService.GridConfigProvider;
using Galbenia.AutoMappers;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

using TelriDor.Web.Logins;
using System.Data.SqlClient;
using System.Linq.Expressions;
using TelriDor.Web.Caches;
using TelriDor.Web.Logins.Validation;
using System.Collections.Concurrent;
using TelriDor.Web.BaseModules.Utils;
using JalviTec.ORM;

using System.Net.Sockets;
using MySqlConnector;

namespace TelriDor.Web
{
    public class LockPage : ParamsPagerController
    {
        public override void Initialize()
        {
            base.Initialize();


        }



        /// <summary>
        /// 锁屏验证（码）
        /// </summary>
        /// <param name="password">锁屏密码（未编码）</param>
        /// <returns></returns>
        [WebMethod]
        public Tuple<bool, string> LockScreen(string password, string macaddr)
        {
            // This is the default result for a password mismatch and is returned unchanged when
            // the hash comparison fails.
            Tuple<bool, string> rst = new Tuple<bool, string>(false, "输入登录密码错误，请确认后重试！");

            IHashObject dbuser = new HashObject();

            using (var context = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {

                var sql =
                    "SELECT l.password,l.issys,e.usercode FROM dbo.Sys_Loginuser l INNER JOIN Bas_Employee e ON l.eid=e.eid  WHERE l.EID=@eid";
                var parmsv = new SqlDbParameters();
                parmsv.Add("@eid", SessionManager.EID);


                var scalar = context.SelectFirstRow(sql, parmsv, null, null, System.Data.CommandType.Text, true);

                // A missing row becomes an empty HashObject, so the GetValue lookups below fall
                // back to their defaults instead of failing on null.
                if (scalar == null)
                {
                    scalar = new HashObject();
                }
                dbuser = scalar;

                var dbPasswd = dbuser.GetValue<string>("password", string.Empty);

                // The plain input is hashed with GetCustomMD5 and compared with the stored value
                // as an exact string. Any difference ends the call with the default error.
                if (JalviTec.Standard.Encrypt.md5.MD5Utils.GetCustomMD5(password) != dbPasswd) return rst;


            }


            // System operators skip the validators. For everyone else, each ILoginValidationBase
            // receives the connection string, EID, user code and client MAC address. The first one
            // that throws EnCodeException turns its message into the failure result.
            if (!dbuser.GetValue<bool>("issys"))
            {

                try
                {
                    foreach (var item in IocManager.Instance.ResolveAll<ILoginValidationBase>())
                    {
                        item.Excute(SessionManager.UserConnectionString, SessionManager.EID, dbuser.GetValue<string>("usercode", string.Empty), macaddr);
                    }
                }
                catch (TelriDor.EnCodeException ex)
                {
                    return new Tuple<bool, string>(false, ex.Msg);
                }

            }
            // IsLockScreen is removed only after all checks pass, so any failed attempt leaves the
            // session locked.
            if (this.HttpContext.Session != null && this.HttpContext.Session["IsLockScreen"] != null)
            {
                HttpContext.Session.Remove("IsLockScreen");
            }


            return new Tuple<bool, string>(true, "");
        }
    }
}
