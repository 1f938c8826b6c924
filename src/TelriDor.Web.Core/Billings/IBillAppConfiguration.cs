/*
 * Declares what a bill service is set up with: database factory, mapper, online users, IoC
 * manager, session, cache definitions, logger, null-value handler and dog service. Only DBFactory,
 * Logs and BillType are settable here. Bind takes an int bill type and an optional callback that
 * receives this configuration.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks.RealTime;
using TelriDor.Web.Models;

namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// Shape of the callback passed to Bind.
    /// </summary>
    public delegate void BillAppConfiguration_Action(IBillAppConfiguration configuration);

    /// <summary>
    /// 单据服务配置器
    /// </summary>
    public interface IBillAppConfiguration
    {
        /// <summary>
        /// 该单据配置器
        /// </summary>
        IDbContextFactory DBFactory { get;set; }

        /// <summary>
        /// 映射对象
        /// </summary>
        ICreateMapper Maper { get; }


        IOnlineUserManager OnlineUserMgr { get; }

        /// <summary>
        /// ioc容器
        /// </summary>
        IIocManager IocMgr { get; }

        ITelriDorSession Session { get; }

        ICacheDefineManager CacheDefineMgr { get; }

        ILogger Logs { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        int BillType { get; set; }
        /// <summary>
        /// action defaults to null, so a bind needs no extra setup step.
        /// </summary>
        void Bind(int billType,
            BillAppConfiguration_Action action = null);

        /// <summary>
        /// 对象赋值null处理器
        /// </summary>
        IObjectMemberNullValueHandler ValueHandler { get; }

        /// <summary>
        /// 狗的服务实例
        /// </summary>
        IDogsAppService DogService { get; }
    }
}
