/*
 * Runs one settlement step against a bill. A caller first hands in a database context through
 * Initialize, then calls Execute, which refuses to run without that context and otherwise hands
 * the work to the subclass's HandlerExecute. The dispose members below only set a flag and release
 * nothing themselves.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Core.Billings.PassVch
{
    /// <summary>
    /// 单据结算抽象类
    /// </summary>
    public abstract class BillSettleProvider : IBillSettleProvider, ITransientDependency
    {
        protected IDbContext dbContext;

        public virtual void Initialize(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// 结算
        /// </summary>
        /// <param name="entity"></param>
        /// <returns>回滚代码（是否成功）</returns>
        public bool Execute(PassBillIndexEntity entity)
        {
            // If Execute is called before Initialize, or after Initialize(null), it throws a
            // PromptException with code -1, so subclasses never see a null context.
            if (dbContext == null)
            {
                throw new PromptException(-1, "db is null ");
            }
            return HandlerExecute(entity);
        }

        #region Dispose

        private bool _disposed;
        ~BillSettleProvider()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (this._disposed)
            {
                return;
            }
            this._disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Subclasses read the protected dbContext field set by Initialize and return whether the
        /// settlement succeeded.
        /// </summary>
        protected abstract bool HandlerExecute(PassBillIndexEntity entity);
    }
}
