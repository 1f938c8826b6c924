using Galbenia.Dependency;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.DbConnection;
using TelriDor.Web.Logger;
using System;

namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// 过帐配置器
    /// </summary>
    public interface IBillPassVchConfiguration
    {
        /// <summary>
        /// Ioc工厂
        /// </summary>
        IIocManager Ioc { get; }

        /// <summary>
        /// 数据缓存
        /// </summary>
        ICacheDefineManager DefineCacheManager { get; }

        /// <summary>
        /// 日志记录器
        /// </summary>
        ILogger Log { get; set; }

        /// <summary>
        /// 会话
        /// </summary>
        ITelriDorSession Session { get; }

        /// <summary>
        /// 数据上下文
        /// </summary>
        IDbContext DBContext { get; }

        /// <summary>
        /// 初始化配置器
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="action"></param>
        void Initialize(IDbContext dbContext, Action action = null);

        void After();

        /// <summary>
        /// 单据过账包含的状态
        /// </summary>
        BillPassStatesContext States { get; set; }


        /// <summary>
        /// 单据过账的配置
        /// </summary>
        BillPassVchSettings Settings { get; set; }
    }
}

namespace TelriDor.Web.Core.Billings.PassVch
{
    /// <summary>
    /// Numeric stages of a bill pass. default(BillPassStates) is None because None is zero.
    /// </summary>
    public enum BillPassStates
    {
       /// <summary>
       /// An unset field of this type reads as None, never as Save.
       /// </summary>
       None = 0,

       /// <summary>
       /// Save (1) and PassVch (2) have explicit values. Keep them if the stage is stored or
       /// compared as a number.
       /// </summary>
       Save = 1,

       PassVch = 2,
    }
}
