/*
 * Writes and removes formula change log rows in the Sys_FormulaLog table. RecordLog inserts a row
 * with the session's EID, the current time and the client address from GetIP, inside the context's
 * current transaction; DeleteLog removes rows whose IDs appear in a comma-separated string. Both
 * only log the exception message on failure and do not rethrow.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using TelriDor;

namespace TelriDor.Web.CommonModules.Formula
{
    public static class FormulaManagerLog
    {


        /// <summary>
        /// Taken from IocInstance.Log once, when the class is initialized.
        /// </summary>
        static TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        public static void RecordLog(IDbContext dbContext, int BillType, string Content,string DataField,string DataFieldName,string DesignCaption,string gridCaption="")
        {
            try
            {
                var param = new SqlDbParameters();
                param.Add("@BillType", BillType);
                param.Add("@EID", SessionManager.EID);
                param.Add("@Content", Content);
                param.Add("@ip", GetIP());
                param.Add("@OperateTime", DateTime.Now);
                param.Add("@DataField", DataField);
                param.Add("@DataFieldName", DataFieldName);
                param.Add("@DesignCaption", DesignCaption);
                param.Add("@gridCaption", gridCaption);
                dbContext.Execute(@"INSERT INTO Sys_FormulaLog(BillType,EID,OperateTime,[IP],Content,DataField,DataFieldName,DesignCaption,gridCaption) 
                    VALUES(@BillType,@EID,@OperateTime,@ip,@Content,@DataField,@DataFieldName,@DesignCaption,@gridCaption)", param, dbContext.Transaction);
            }
            catch (Exception err)
            {
                Logger.Error(err.Message);
            }
        }

        public static void DeleteLog(IDbContext dbContex, string Ids)
        {
            try
            {
                var param = new SqlDbParameters();
                param.Add("@ids", Ids);

                // The ids string is split on commas by f_split in SQL; this call passes no
                // transaction.
                dbContex.Execute("Delete From Sys_FormulaLog where ID in (select a from f_split(@ids,','))", param);
            }
            catch (Exception err)
            {
                Logger.Error(err.Message);
            }
        }

        private static string GetIP()
        {
            // Without a current HTTP request the address is empty.
            if (HttpContext.Current == null)
            {
                return string.Empty;
            }

            HttpRequest request = HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }

            // The forwarded header is preferred, then REMOTE_ADDR, then UserHostAddress.
            string ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }

            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }

            string pattern = "^((2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.){3}(2[0-4]\\d|25[0-5]|[01]?\\d\\d?)$";
            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip,pattern))
            {
                return ip;
            }

            return "127.0.0.1";
        }
    }
}
