/*
 * Base for the bill application services. The constructor takes every shared dependency from one
 * IBillAppConfiguration, then loads the user configuration and the digit settings that RountDigit
 * reads. Bind points that configuration at a bill type and then runs an optional callback on it.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Caches;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// 单据应用逻辑; its bill services are registered by convention (transient), as the bill pages resolve them by
    /// their interfaces and the red word and bill deletion by their bill type's name
    /// </summary>
    public abstract partial class BillBaseAppProvider : IBillBaseAppService, ITransientDependency
    {
        protected Galbenia.Dependency.IIocManager IocManager { get; set; }

        public ILogger Logger { get; set; }


        public IBillAppConfiguration Configuration { get; set; }

        public TelriDor.Web.CoreModules.Application.BillAppModulesConfiguration AppConfiguration { get; set; }

        protected readonly ITelriDorSession session;
        protected readonly ICacheDefineManager defineManager;
        protected UserconfigNameEntity userConfig = new UserconfigNameEntity();
        protected IHashObject digitConfig = new HashObject();

        /// <summary>
        /// configuration must not be null. Its IocMgr, Logs, Session and CacheDefineMgr are copied
        /// before Initialize runs, so Initialize can already use session and defineManager.
        /// </summary>
        public BillBaseAppProvider(IBillAppConfiguration configuration)

        {
            this.Configuration = configuration;
            this.IocManager = configuration.IocMgr;
            this.Logger = configuration.Logs;
            this.session = configuration.Session;
            this.defineManager = configuration.CacheDefineMgr;
            // Initialize is virtual and is called here, so an override runs before the derived
            // class's own constructor body and cannot rely on fields that body sets.
            this.Initialize();
        }

        public virtual void Bind(BillType billtype, Action<IBillAppConfiguration> action = null)
        {
            if (Configuration != null)
            {
                // With a null Configuration this step is skipped, but the callback still runs and
                // receives null.
                Configuration.Bind(billtype.ToInt());
            }

            if (action != null)
            {
                action(Configuration);
            }
        }

        protected virtual void Initialize()
        {


            // Without a define manager, userConfig and digitConfig keep their empty initial
            // values, so rounding uses 8 digits for each listed DigitType.
            if (defineManager != null)
            {
                userConfig = defineManager.UserConfig(this.session);
                digitConfig = defineManager.GetDigitConfig(this.session);
            }
        }

        ~BillBaseAppProvider()
        {
            userConfig = null;
            digitConfig = null;
        }
    }
}
