/*
 * Base for pages with typed parameters. It adds logging and database access, both resolved through
 * the page's IocResolver, plus overridable hooks for grid config ids and a page identity. Log and
 * CreateDbContext both check registration first: Log falls back to IocInstance.Log, while
 * CreateDbContext throws when no IDbContextFactory is registered.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalviTec.Standard;
using TelriDor.Web.FrameWorks.ControlsEx;
using System.Reflection.Emit;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.Core.Pages
{
    public abstract class ParamsPagerController<T> : PageController<T> where T : IPageParams
    {
        
        #region 默认IOC容器Log,context

        /// <summary>
        /// 日志追踪记录器
        /// </summary>
        protected ILogger Log
        {
            get
            {
                if (this.IocResolver.IsRegistered<ILogger>())
                {
                    return this.IocResolver.Resolve<ILogger>();
                }

                return IocInstance.Log;
            }
        }

        protected IDbContext CreateDbContext(string connString = "")
        {
            if (this.IocResolver.IsRegistered<IDbContextFactory>())
            {
                var factory = this.IocResolver.Resolve<IDbContextFactory>();
                // An empty or whitespace connection string uses the factory's default Create; any
                // other value is passed to CreateDbContext.
                return connString.IsNullOrWhiteSpace() ? factory.Create() : factory.CreateDbContext(connString);
            }
            else
            {
                throw new Exception($"类型:{nameof(IDbContextFactory)}未注册! ");
            }
        }

        #endregion

        public virtual IDictionary<string, string> GetPageConfigID(IList<PageConfigIDEntity> pageConfigID)
        {
          return  GetPageConfigID(pageConfigID.Select(selector => selector.ConfigID).ToList());
        }

        public virtual IDictionary<string, string> GetPageConfigID(List<string> pageConfigID)
        {
            IDictionary<string, string> res = new Dictionary<string, string>();
            foreach (var item in pageConfigID)
            {
                // Maps each id to itself. Because it uses the indexer, repeated ids collapse into
                // one entry instead of throwing.
                res[item] = item;
            }
            return res;
        }

        /// <summary>
        /// Empty by default; pages that need an identity override it.
        /// </summary>
        public virtual string IdentityID()
        {
            return string.Empty;
        }
    }
}
