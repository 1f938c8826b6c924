/*
 * Holds what bill import handling shares through protected members: a DbContext factory taken from
 * the IoC container when the object is built, a context property, the container itself and a
 * ConfigInfo instance. The constructor sets only the factory, not the context.
 */
using TelriDor;
using TelriDor.Web.CoreModules.Application.Basic.Domain.BussinessSetting;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Dependency;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    /// <summary>
    /// 单据处理
    /// </summary>
    public class Bill
    {
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 上下文对象
        /// </summary>
        protected DbContext _dbContext { get; set; }

        /// <summary>
        /// ioc对象
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;

        /// <summary>
        /// 配置信息
        /// </summary>
        protected ConfigInfo _configInfo = new ConfigInfo();

        public Bill()
        {
            // Field initializers run before the constructor body, so Manger already holds
            // IocManager.Instance when the factory is resolved here.
            this.DbContextFacotry = Manger.Resolve<IDbContextFactory>();

        }


    }
}
