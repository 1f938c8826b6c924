using System;

namespace TelriDor.Web.FrameWorks.RealTime
{
    /// <summary>
    /// 在线用户: 用户标识、会话ID、最近连接时间及按名存取的附加信息(IsErp、DBName...)
    /// </summary>
    public interface IOnlineUser : global::TelriDor.IUserIdentifier
    {
        string SessionID { get; }

        /// <summary>
        /// 最近连接时间
        /// </summary>
        DateTime LastActive { get; set; }

        /// <summary>
        /// 是否 ERP 用户(计入授权用户数)
        /// </summary>
        bool IsErp { get; }

        /// <summary>
        /// 是否 APP 用户(计入 APP 模块的授权用户数)
        /// </summary>
        bool IsApp { get; }

        /// <summary>
        /// 系统管理员(登录时记下的 IsSys)
        /// </summary>
        bool IsSys { get; }

        /// <summary>
        /// 上线时间
        /// </summary>
        DateTime ConnectTime { get; }

        object this[string key] { get; set; }

        /// <summary>
        /// 附加信息(按名读取)
        /// </summary>
        global::Galbenia.Web.Script.IHashObject Properties { get; }

        /// <summary>
        /// 更新用户类型
        /// </summary>
        void UpdateUserType(bool isErp, bool isApp, bool isMiniProgram, bool isPos);
    }
}
