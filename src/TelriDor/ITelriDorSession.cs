using TelriDor.Runtime.Session;

namespace TelriDor
{
    /// <summary>
    /// TelriDor Session
    /// </summary>
    public interface ITelriDorSession : IUserContext
    {
        /// <summary>
        /// 获取登录Session信息
        /// </summary>
        /// <returns></returns>
        ISeseionEntity GetSession();


        /// <summary>
        /// 系统帐套ID
        /// </summary>
        int SID { get; }

        /// <summary>
        /// 获取连接字符串     
        /// </summary>
        /// <returns></returns>
        string GetSessionConnectionString();

        /// <summary>
        /// 获取sessionID 
        /// </summary>
        /// <returns></returns>
        string SessionID();

        /// <summary>
        /// 获取当前登录用户姓名
        /// </summary>
        /// <returns></returns>
        string UserName();
        /// <summary>
        /// 判断用户是否管理员
        /// </summary>
        /// <returns></returns>
        bool IsAdmin();
    }

}
