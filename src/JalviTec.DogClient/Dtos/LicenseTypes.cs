namespace JalviTec.DogClient.Dtos
{
    /// <summary>
    /// 软狗授权方式
    /// </summary>

    public enum LicenseTypes
    {
        /// <summary>
        /// 同时在线用户数授权
        /// </summary>
        OnlineUser,
        /// <summary>
        /// 按登录总账套用户数授权
        /// </summary>
        MultiUser
    }
}
