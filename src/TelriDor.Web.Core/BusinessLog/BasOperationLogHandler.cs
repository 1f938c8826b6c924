/*
 * Builds a log record from a stock-setting input object and passes it to LogWrite.BasOperation
 * without letting a failure escape. RecordStockLog reads the input's public instance properties by
 * reflection and picks some of them based on the operation type. It packs them into a
 * "{name=value,...}" string under "newvalue", next to the session EID, the client IP from GetIP
 * and the operation type. Any exception, such as one from a null input, is written to the static
 * Logger instead of being thrown.
 */
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BasOperateLog;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using Galbenia.Web;

namespace TelriDor.Web.Core.BusinessLog
{
    /// <summary>
    /// Writes stock-setting changes to the operation log together with the caller's IP.
    /// </summary>
    public class BasOperationLogHandler
    {
        /// <summary>
        /// Resolved once when the class is first used, then shared by all calls; it is used only to
        /// record failures in RecordStockLog.
        /// </summary>
        private static ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>("");

        /// <summary>
        /// 记录库存异常操作日志
        /// </summary>
        /// <param name="inputdto"></param>
        /// <param name="operatetype"></param>
        public static void RecordStockLog(object inputdto, BasOperateLogType operatetype)
        {
            try
            {
                var dic = new Dictionary<string, object>();
                var pros = inputdto.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                var vstr = string.Empty;
                foreach (var pro in pros)
                {
                    // Status and base-data edits log only kid, usercode, fullname and
                    // allownegativestock; other types log the kids list with the resulting flag.
                    if (operatetype == BasOperateLogType.状态修改 || operatetype == BasOperateLogType.基础数据修改)
                    {
                        // Names are compared lower-cased, so "KID" or "Kid" also match; each match
                        // adds "name=value,", and a null value gives an empty value.
                        if (pro.Name.ToLower() == "kid" || pro.Name.ToLower() == "usercode" || pro.Name.ToLower() == "fullname" || pro.Name.ToLower() == "allownegativestock")
                        {
                            vstr += pro.Name.ToLower() + "=" + Convert.ToString(pro.GetValue(inputdto)) + ",";
                        }
                    }
                    else
                    {
                        // Example: kids "3,5," with the negative-stock type gives
                        // "kids=(3,5),allownegativestock=True"; every other type in this branch
                        // writes False.
                        if (pro.Name.ToLower() == "kids")
                            vstr += pro.Name.ToLower() + "=(" + pro.GetValue(inputdto).ToString().TrimEnd(',') + "),allownegativestock=" + (operatetype == BasOperateLogType.负库存修改 ? "True" : "False");
                    }
                }
                // The trailing comma is trimmed; if no property matched, the value is "{}".
                dic.Add("newvalue", "{" + vstr.TrimEnd(',') + "}");
                dic.Add("eid", SessionManager.EID);
                dic.Add("ip", GetIP());
                dic.Add("operatetype", operatetype);

                LogWrite.BasOperation(dic);
            }
            catch (Exception e)
            {
                Logger.Error("[TelriDor]BasOperationLogHandler.RecordStockLog", e);
            }
        }

        private static string GetIP()
        {
            // Outside a request there is no client, so an empty string is returned rather than the
            // loopback fallback.
            if (HttpContext.Current == null)
            {
                return string.Empty;
            }

            var request = HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }

            // A forwarded header is tried first, then the socket address, then UserHostAddress.
            var ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            // The header value is used whole, so a comma-separated list of addresses fails the
            // pattern below and ends as 127.0.0.1.
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }

            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }

            //使用简单的正则表达式判断是否为IP
            const string regex = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";

            // Only dotted IPv4 text matches; an IPv6 value such as "::1" or an empty value falls
            // back to 127.0.0.1.
            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, regex))
            {
                return ip;
            }
            return "127.0.0.1";
        }
    }
}
