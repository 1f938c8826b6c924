/*
 * Identifies a caller by database name, company, tenant and user, and can fill those four values
 * from the ASP.NET session entity. Equality, hashing and ToString all rest on the same four
 * values. The ToSession methods read the entity stored under
 * TelriDorSessionSettings.SessionUserInfo, overwrite this instance and return it, each method
 * keeping fewer identity levels. When there is no session, the values are left untouched.
 */
using System;
using System.Reflection;
using System.Web;

namespace TelriDor.Runtime.Session
{
    /// <summary>
    /// 用户身份
    /// </summary>
    [Serializable]
    public class UserContext : IUserContext
    {
        public override int GetHashCode()
        {
            // Hashes the joined key string, so two contexts with the same four values get the same
            // hash.
            return this.ToUserString().GetHashCode();
        }
        public override bool Equals(object obj)
        {
            //1、引用是否相等
            if (obj == null || !(obj is UserContext)) return false;
            //2、值是否相等
            if (this == obj) return true;
            var userSessions = obj as UserContext;
            // The two types must be related in one direction or the other, so a subclass instance
            // can equal a plain UserContext, but two sibling subclasses never compare equal.
            if (!this.GetType().GetTypeInfo().IsAssignableFrom(userSessions.GetType()) &&
                !userSessions.GetType().GetTypeInfo().IsAssignableFrom(this.GetType()))
            {
                return false;
            }
            // DBName is compared with ==, so a null name and an empty name count as different
            // here.
            return userSessions.DBName == this.DBName && userSessions.CompanyID == this.CompanyID && userSessions.TenantId == this.TenantId && userSessions.UserId == this.UserId;
        }

        public override string ToString()
        {
            return ToUserString();
        }

        /// <summary>
        /// userid+tenantid+companyid+database
        /// </summary>
        /// <returns></returns>
        public virtual string ToUserString()
        {
            if (this == null)
            {
                return string.Empty;
            }
            // Example: UserId 5, TenantId 3, CompanyID 10 and DBName "main" give "5_3_10_main",
            // while a null DBName gives "5_3_10_".
            return string.Join('_'.ToString(), new[] { this.UserId.ToString(), this.TenantId.ToString(), this.CompanyID.ToString(), (this.DBName ?? "").ToString() });
        }

        private ISeseionEntity GetSession()
        {
            try
            {
                // Outside a web request, or with session state off, there is nothing to read, so
                // null is returned.
                if (HttpContext.Current == null || HttpContext.Current.Session == null)
                {
                    return null;
                }
                if (HttpContext.Current.Session[TelriDorSessionSettings.SessionUserInfo] != null)
                {
                    // The as cast yields null when the stored value is not an ISeseionEntity.
                    return
                        HttpContext.Current.Session[TelriDorSessionSettings.SessionUserInfo] as ISeseionEntity;
                }
            }
            catch (Exception)
            {
                // Any exception while reading the session is caught and treated as having no
                // session.
                return null;
            }
            return null;
        }

        public UserContext()
        { }

        public IUserContext ToSessionUser()
        {
            var seseionEntity = GetSession();
            // With no session the current values stay as they were, so a context built with the
            // four-argument constructor keeps its own values.
            if (seseionEntity != null)
            {
                this.CompanyID = seseionEntity.CompanyID;
                this.DBName = seseionEntity.DataBase;
                this.TenantId = seseionEntity.AccountID;
                this.UserId = seseionEntity.UserID;
            }
            return this;
        }
        public IUserContext ToSessionTenant()
        {
            var seseionEntity = GetSession();
            if (seseionEntity != null)
            {
                this.CompanyID = seseionEntity.CompanyID;
                this.DBName = seseionEntity.DataBase;
                this.TenantId = seseionEntity.AccountID;
                // Tenant scope: the user is cleared to 0, while database, company and tenant come
                // from the session.
                this.UserId = 0;
            }
            return this;
        }

        /// <summary>
        /// 当前租户下的企业到这里就可以
        /// </summary>
        /// <returns></returns>
        public IUserContext ToSessionCompany()
        {
            var seseionEntity = GetSession();
            if (seseionEntity != null)
            {
                this.CompanyID = seseionEntity.CompanyID;
                this.DBName = seseionEntity.DataBase;
                // Company scope clears both tenant and user to 0.
                this.TenantId = 0;
                this.UserId = 0;
            }
            return this;
        }

        public UserContext(string dbName, long companyID, int tenantID, int userID)
        {
            this.CompanyID = companyID;
            this.DBName = dbName;
            this.TenantId = tenantID;
            this.UserId = userID;
        }


        #region 实现接口
        /// <summary>
        /// 公司ID
        /// </summary>
        public long CompanyID { get; protected set; }
        /// <summary>
        /// 数据库连接字符串Key
        /// <para>连接字符串name=""配置项的值</para>
        /// </summary>
        public string DBName { get; protected set; }

        /// <summary>
        /// 站点id
        /// </summary>
        public int TenantId { get; protected set; }

        /// <summary>
        /// 用户id
        /// </summary>
        public int UserId { get; protected set; }

        #endregion


    }
}
