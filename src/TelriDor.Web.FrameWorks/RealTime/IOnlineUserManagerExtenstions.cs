/*
 * Converts a logged-in user's info and session ID into an online-user record and registers it with
 * an online-user manager. SessionToOnlineUser builds the record and stores extra login fields
 * under string keys. SessionWriteToOnlineUser uses it, refreshes the connection time, then adds or
 * updates the entry and sets the state of what that call returns.
 */
using System;

namespace TelriDor.Web.FrameWorks.RealTime
{
    public static class IOnlineUserManagerExtenstions
    {
        public static IOnlineUser SessionWriteToOnlineUser(this IOnlineUserManager onlineUserManager, 
            LoginUserInfo userInfo, String sessionID)
        {
            if (onlineUserManager == null || userInfo is null)
            {
                return  null;
            }
            IOnlineUser onlineUser = SessionToOnlineUser(userInfo, sessionID); 
                onlineUserManager.UpdateConnectionTime(userInfo.CompanyID, userInfo.AccountID, userInfo.UserID);
                // Only IsActived == 1 yields an active state; for example, 0 or 2 passes false.
                onlineUserManager.AddOrUpdateTenantAndUser(userInfo.CompanyID, userInfo.AccountID, onlineUser).UpdateState(userInfo.IsActived==1);

            return onlineUser;
        }
       
        public static IOnlineUser SessionToOnlineUser(this LoginUserInfo userInfo, String sessionID)
        {
            if( userInfo is null)
            {
                return null;
            }
            IOnlineUser onlineUser = new OnlineUser(userInfo.CompanyID, userInfo.AccountID, userInfo.UserID, sessionID);
            onlineUser["IsErp"] = userInfo.IsERP;
            onlineUser["IsMiniProgram"] = userInfo.IsMiniProgram;
            onlineUser["IsSys"] = userInfo.IsSys;
            onlineUser["DBName"] = userInfo.DataBase;
            return onlineUser;
        }
    }

}
