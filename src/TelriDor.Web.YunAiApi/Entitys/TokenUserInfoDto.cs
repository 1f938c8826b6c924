using System;

namespace TelriDor.Web.YunAiApi.Entitys
{
    /// <summary>
    /// 保存在缓存中的用户信息
    /// </summary>
    [Serializable]
    public class TokenUserInfoDto
    {
        /// <summary>
        /// 用户id
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// 数据库名字
        /// </summary>
        public string DbName { get; set; }
    }
}
