/*
 * Checks whether the current web session is still the one recorded for the logged-in account in
 * the online-user store, and removes that record when the session ends. The account key is always
 * built from SessionManager's company ID, account ID and EID, passed to the manager in that order.
 * Entries live behind one IOnlineUserManager resolved when the class is first used and shared by
 * every request. A request passes when its ASP.NET session ID equals the stored one, and a pass
 * refreshes the entry's connection time. SessionClear deletes the stored entry only if it belongs
 * to this session, then drops the session itself.
 */
using System;
using System.Collections.Generic;
using System.Web;

using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.RealTime;

namespace TelriDor.Web.Authorizations
{
    public static class OnlineUserCheck
    {

        /// <summary>
        /// Resolved once during static initialization, so every call on every request uses this
        /// same manager instance.
        /// </summary>
        private static IOnlineUserManager onlineUserManager = IocInstance.Resolve<IOnlineUserManager>();
        /// <summary>
        /// 检查登录用户状态
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static CheckLoginUserStatus CheckSessionUser(HttpContext context)
        {

            if (context == null)
            {
                // Callers get a distinct status for a missing context instead of an exception.
                return CheckLoginUserStatus.Context_NULL;
            }

            // 如果当前登录为客户端操作登录 则跳过验证
            if(SessionManager.IsLoginOp)
            {
                return CheckLoginUserStatus.Pass;
            }

            // In a non-SaaS deployment an admin passes without any lookup; in SaaS mode admins go
            // through the same session match as everyone else.
            if (!MasterConfigSettings.IsSaas && SessionManager.IsAdmin)
            {
                return CheckLoginUserStatus.Pass;
            }



            // The three key parts are read up front so the lookup and the later
            // UpdateConnectionTime use the same key.
            int eid = SessionManager.EID;

            int accoundID = SessionManager.AccountId();
            long companyid = SessionManager.CompanyID;
            string dbName = SessionManager.DataBase;

            // No stored entry means the login was removed or never recorded, so the request is
            // treated as not logged in.
            IOnlineUser user = onlineUserManager.GetUser(companyid, accoundID, eid);
            if (user == null)
                return CheckLoginUserStatus.Login_Not_Exists;

            // A matching session ID refreshes the entry's connection time before returning Pass; a
            // different ID means a newer login of the same key replaced this one.
            if (CheckSeesionID(context, user))
            {
                onlineUserManager.UpdateConnectionTime(companyid, accoundID, eid);
                return CheckLoginUserStatus.Pass;
            }

            return CheckLoginUserStatus.Login_Not_Exists;
        }

        /// <summary>
        /// Returns true when there is no stored entry or when its session matches, so false only
        /// means another session now holds this login.
        /// </summary>
        public static bool CheckUserTip(HttpContext context, int eid, string db)
        {
            var loginUserInfo = SessionManager.GetLoginUserInfo();
            // The user is read from the stored online entry for the given employee ID, so another
            // login of the same account shows up as a different session ID.
            IOnlineUser user = onlineUserManager.GetUser(SessionManager.CompanyID, SessionManager.AccountId(), eid);
            if (user == null)
                return true;

            return CheckSeesionID(context, user);
        }

        public static bool GetDownOnlineUser(long companyID, int tenantID, int userID, out string OperateTime)
        {
            return onlineUserManager.GetDownOnlineUser(companyID, tenantID, userID, out OperateTime);
        }

        public static void DeleteDownOnlineUser(long companyID, int tenantID, int userID)
        {
            onlineUserManager.DeleteDownOnlineUser(companyID, tenantID, userID);
        }

        /// <summary>
        /// 检查SessionID 相同
        /// </summary>
        /// <param name="context"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        private static bool CheckSeesionID(HttpContext context, IOnlineUser user)
        {
            // Both context and context.Session must be non-null here, and the IDs must match
            // exactly as strings.
            return context.Session.SessionID == user.SessionID;
        }




        /// <summary>
        /// 获取用户UserAgent
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static string GetUserAgent(HttpRequest request)
        {

            // A null request yields an empty string; otherwise the agent is trimmed and
            // lower-cased so comparisons ignore case and surrounding spaces.
            if (request == null)
            {
                return string.Empty;
            }

            return request.UserAgent.Trim().ToLower();
        }


        /// <summary>
        /// 获取用户主机地址
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static string GetUserHostAddress(HttpRequest request)
        {
            // Same normalisation as GetUserAgent, applied to the client's host address.
            if (request == null)
            {
                return string.Empty;
            }

            return request.UserHostAddress.Trim().ToLower();
        }
       

        public static void SessionClear(HttpContext context)
        {
            // Without a context or a session there is no entry to match, so nothing is removed or
            // cleared.
            if (context == null)
            {
                return;
            }
            if (context.Session == null)
            {
                return;
            }

            long companyID = SessionManager.CompanyID;
            int tenantID = SessionManager.AccountId();
            int userID = SessionManager.EID;
            

            var user = onlineUserManager.GetUser(companyID, tenantID, userID);

            // 只有当前相同的会话ID才能移除掉 
            if (user != null && user.SessionID == context.Session.SessionID)
            {
                onlineUserManager.Remove(companyID, tenantID, userID);
            }
           
            // Abandon ends the session when the request finishes, and Clear empties its items at
            // once so later code in the same request sees no values.
            context.Session.Abandon();
            context.Session.Clear();
           
        }


    }
}
