/*
 * Exposes an Ajax web method, for logged-in users only, that queues a menu event for
 * EventLogExecute to store. The event carries the menu name, eid and the caller's IP, taken from
 * the current HTTP request.
 */
namespace TelriDor.Web.Logger
{
    using Galbenia.Web.Ajax;
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Web;

    public class EventLogService : WebService
    {

        [WebMethod(NeedLogin = true)]
        public void SaveEventLog(string menuname, int eid)
        {
            // An empty or null menu name queues nothing.
            if (!string.IsNullOrEmpty(menuname))
            {
                LogWrite.Event(new Dictionary<string, object>
                {
                    { "menuname",menuname},
                    {"eid",eid },
                    {"ip",GetIP() }
                });
            }
        }
        private static String GetIP()
        {
            if (HttpContext.Current == null)
                return String.Empty;
            var request = HttpContext.Current.Request;
            if (request == null)
                return String.Empty;
            string ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (string.IsNullOrEmpty(ip))
                ip = request.ServerVariables["REMOTE_ADDR"];

            if (string.IsNullOrEmpty(ip))
                ip = request.UserHostAddress;

            string pattern = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, pattern))
                return ip;
            return "127.0.0.1";
        }
    }

}
