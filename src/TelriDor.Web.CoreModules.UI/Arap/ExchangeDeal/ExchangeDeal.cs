/*
 * Exposes one web method that turns request values into stored-procedure parameters, runs the
 * procedure through a database context from the IoC container, and returns its output bill code.
 * GetIP supplies the client address that is passed along as one of those parameters.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.UI.Arap.ExchangeDeal
{
    public class ExchangeDeal : ParamsPagerController<ExchangeDealPageparams>
    {
        public override void Initialize()
        {
            base.Initialize();
        }


        /// <summary>
        /// 执行往来多币种科目相互冲抵
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod()]
        public string DoExchangeDeal(IHashObject param)
        {
            // Runs the Web_ExchangeDeal stored procedure to offset multi-currency receivables
            // against advances and returns the bill code it outputs.
            using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var dbparams = new SqlDbParameters();
                try
                {
                    dbparams.Add("@SID", param.GetValue("sid", 0));
                    dbparams.Add("@EID", param.GetValue("eid", 0));
                    // The operator always comes from the session, whatever the request contains.
                    dbparams.Add("@OperatorID", SessionManager.EID);
                    dbparams.Add("@YingS", param.GetValue("yings", 0));
                    dbparams.Add("@YuS", param.GetValue("yus", 0));
                    dbparams.Add("@Currency", param.GetValue("currency", 0));
                    // Missing parameters default to 0.
                    dbparams.Add("@IsZero", param.GetValue("iszero", 0));
                    dbparams.Add("@IsNoZero", param.GetValue("isnozero", 0));
                    dbparams.Add("@clientip", GetIP());
                    // The bill code is registered as an output parameter with an empty start
                    // value; the procedure fills it during Execute.
                    dbparams.Add("@BillCode", string.Empty, DbType.String, ParameterDirection.Output);

                    db.Execute("Web_ExchangeDeal", dbparams, null, null, CommandType.StoredProcedure);

                }
                catch (Exception exc)
                {
                    // The transaction is rolled back on failure; "throw exc" rethrows it but
                    // resets the stack trace.
                    db.Rollback();
                    throw exc;
                }
                // The code is read only after Execute succeeds, because any failure rethrows from
                // the catch. The return sits inside the using block, so the context is still open
                // at this point.
                return dbparams.Get<string>("@BillCode");
            }
        }

        private static string GetIP()
        {
            HttpRequest request = HttpContext.Current.Request;
            // The forwarded header is tried first, then REMOTE_ADDR, then UserHostAddress; the
            // first non-empty value is used.
            string strIP = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (String.IsNullOrEmpty(strIP))
                strIP = request.ServerVariables["REMOTE_ADDR"];
            if (String.IsNullOrEmpty(strIP))
                strIP = request.UserHostAddress;

            string sIP_Address = strIP;
            string sIP_Rule = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!String.IsNullOrEmpty(sIP_Address) && Regex.IsMatch(sIP_Address, sIP_Rule))
            {
                return sIP_Address;
            }
            else
            {
                // Any missing or non-matching address is replaced by the loopback address.
                return "127.0.0.1";
            }
        }
    }
}
