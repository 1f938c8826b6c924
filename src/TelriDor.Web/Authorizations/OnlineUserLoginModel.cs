using System.Web;


namespace TelriDor.Web.Authorizations
{
   /// <summary>
   /// This is the input for one login check. LoginUserOnlineValidation requires Context with a
   /// Session, MasterConnection and AccountDBName.
   /// </summary>
   public class OnlineUserLoginModel
    {
        /// <summary>
        /// 账套主库连接
        /// </summary>
        public string MasterConnection { get; set; }

        /// <summary>
        /// 账套库的连接字符串
        /// </summary>
        public string AccountDBConnection { get; set; }

        /// <summary>
        /// 账套库名
        /// </summary>
        public string AccountDBName { get; set; }

        /// <summary>
        /// 当前登录的上下文
        /// </summary>
        public HttpContext Context { get; set; }
    }
}
