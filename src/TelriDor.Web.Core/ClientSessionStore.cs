/*
 * Builds the per-request hash of session values handed to the client. It always holds a login
 * flag. When a logged-in user object sits in the HTTP session, it also holds that user's id,
 * tenant id, admin flag and SID, plus the current company id.
 */
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Caches;
using Galbenia.Web.Configuration;
using Galbenia.Web.Extensions;
using Galbenia.Web.Script;
using Galbenia.Web.Sessions;
using TelriDor.Web.Core.Config;
using System;
using TelriDor.Web.Core;

namespace TelriDor.Web.Core
{
    /// <summary>
    /// 客户端 Session 存储
    /// </summary>
    public class ClientSessionStore :IClientSessionStore, ISingletonDependency
    {

        /// <summary>
        /// 构造方法
        /// </summary>
        public ClientSessionStore()
        {
        }

        /// <summary>
        /// 获取存储信息之前调用
        /// </summary>
        /// <param name="entity">客户端session存储实体</param>
        /// <returns></returns>
        public IHashObject GetData(ClientSessionStoreEntity entity)
        {
            IHashObject data = new HashObject();

            //登录标识
            data["islogin"] = false; //默认空用户

            var context = entity.HttpContext;
            // A missing HTTP context and an absent session user are handled the same way: the
            // caller gets only islogin = false and no user keys.
            if (context == null || context.Session[TelriDorSessionSettings.SessionUserInfo] == null)
            {
                return data;
            }

            data["islogin"] = true;

            // Keys below are trimmed and lower-cased, so a configured key of " UserID " would be
            // written as "userid".
            var logMan = context.Session[TelriDorSessionSettings.SessionUserInfo] as LoginUserInfo;

            //用户id
            data[AppConfig.Current.SessionUserIDKey.Trim().ToLower()] = logMan.UserID;

            //账套
            data[TelriDorSessionSettings.SessionTenantIdKey.Trim().ToLower()] = logMan.AccountID;
            //账户类型,是否管理员
            data["isadmin"] = logMan.IsSys;
            data["sid"] = logMan.SID;
            data["companyid"] = SessionManager.CompanyID;       // 省掉前端取数
            return data;
        }
    }
}
