/*
 * Plain settings classes with defaults and no behaviour. RedisConfig holds the Redis switch,
 * connection values and tuning numbers, and UserLoginConfig holds polling and expiry timings for
 * the login user pool. Each property that carries a Description attribute has its text in Chinese.
 */
using System.ComponentModel;
using System.Web;

namespace TelriDor.Web.Core.Config.Configs
{
    public class RedisConfig
    {
        [Billings.SkipHandler]
        [Description("是否启用Redis")]
        public bool UseRedis { get; set; } = true;

        [Description("Redis连接字符串 默认为空 为空会从下面的配置中进行拼接")]
        public string ConnectionString { get; set; } = "";

        [Description("Redis服务地址")]
        public string ServerURL { get; set; } = "127.0.0.1:15379,password=<redis-password>";
        public string DatabaseId { get; set; } = "0";

        public int RefreshMax { get; set; } = 15000;

        public bool RefreshBaseInfoApi { get; set; }

        /// <summary>
        /// WriteBuffer and PoolSize have no initializer, so they stay 0 unless a value is set.
        /// </summary>
        public int WriteBuffer { get; set; }

        public int PoolSize { get; set; }
    }

    public class UserLoginConfig
    {
        [Description("用户登录模式(0,1) 暂未使用")]
        public int CheckType { get; set; }

        [Description("轮循时间,单位：秒； ")]
        public int RequestTime { get; set; } = 120;

        [Description("用户池自动过期时间(单位：秒)；自动过期时间=轮循时间+Value,小于轮循的时间")]
        public int AutoExpirSeconds { get; set; } = 10;
    }
}
