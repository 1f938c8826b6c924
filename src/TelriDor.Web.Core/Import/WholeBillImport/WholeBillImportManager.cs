/*
 * Runs a whole-bill import through an importer resolved by name from the IoC container. Initialize
 * must come first: it stores the configuration and resolves the IWholeBillImport registered under
 * InstallName, and both DataTableToBilInfo and Save depend on it. Save passes the configuration's
 * database context and an optional importer configuration to the importer, then runs Verify. It
 * calls SaveExcelData only when at least one result has no error message. Dispose hands the
 * importer back to the container and clears both references.
 */
using Galbenia.Dependency;
using Galbenia.Web.Caches;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.FrameWorks.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace TelriDor.Web.Core.Import.WholeBillImport
{
    public class WholeBillImportManager : IWholeBillImportManager, IDisposable, ITransientDependency
    {
        protected IIocManager IocMgr { get; set; }
        private const string CacheNamePrefix = "WholeBillImport_";
        protected IWholeBillImportManagerConfiguration Configuraction { get; set; }

        protected IDbContextFactory dbFactory { get; set; }

        protected ILogger logger { get; set; }

        private ICacheManager cacheMgrs;

        public IWholeBillImport ImportInstall { get; private set; }

        protected IProgramsConfiguration Programs { get; set; }

        public WholeBillImportManager(IIocManager ioc, IDbContextFactory factory, ILogger log, ICacheManager cheMgrs,
            IProgramsConfiguration programs)
        {
            this.IocMgr = ioc;
            this.logger = log;
            this.dbFactory = factory;
            this.cacheMgrs = cheMgrs;
            this.Programs = programs;
        }

        /// <summary>
        /// 缓存名名称
        /// </summary>
        private string cacheName
        {
            get { return CacheNamePrefix + Configuraction.InstallName.Trim().ToLower(); }
        }

        private string key
        {
            get
            {
                return Configuraction.RandomID.Trim().ToLower();
            }
        }

        public ResultOutput DataTableToBilInfo(System.Data.DataTable dt)
        {
            ResultOutput result = new ResultOutput();
            // Throws a PromptException with a readable message instead of a null reference error
            // when Initialize has not been called; the conversion itself is left to the resolved
            // importer.
            if (Configuraction == null || ImportInstall == null)
            {
                throw new PromptException("请调用方法Initialize()将相关参数进行初始化！");
            }
            return ImportInstall.DataTableToBilInfo(dt);
        }

        public void Initialize(IWholeBillImportManagerConfiguration configuraction)
        {
            Configuraction = configuraction;
            ImportInstall = IocMgr.Resolve<IWholeBillImport>(configuraction.InstallName);
        }

        public List<ResultData> Save(object entity, IWholeBillImportConfiguration config = null)
        {
            List<ResultData> resultList = new List<ResultData>();
            // Failures before verification come back as a single ResultData with row 1 and ID 1,
            // so the caller gets a list rather than an exception.
            if (entity == null)
            {
                ResultData item = new ResultData(1, 1, "整单导入的数据不能为空!");
                resultList.Add(item);
                return resultList;
            }
            if (this.ImportInstall == null)
            {
                var item = new ResultData(1, 1, "创建整单导入的单据实例失败!");
                resultList.Add(item);
                return resultList;
            }
            // The importer is initialized again on every Save, so it uses the configuration's
            // current context and the config given to this call; a null config is assigned as it
            // is.
            this.ImportInstall.Initialize(Configuraction.dbContext, (action) => { action.Configuration = config; });
            var errorList = this.ImportInstall.Verify(entity);
            // Saving is skipped when no result has an empty ErrMsg. For example, three results
            // that all carry messages return at once, and an empty list also returns without
            // saving; a single blank message is enough to go on to SaveExcelData.
            if (!errorList.Any(t => string.IsNullOrEmpty(t.ErrMsg)))
                return errorList;
            this.ImportInstall.SaveExcelData(entity, errorList);
            return errorList;
        }

        #region IDispose Support

        ~WholeBillImportManager()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose pattern implementation.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            // Only when disposing is true is the importer released to the container and the
            // configuration cleared; _isDisposed turns repeated calls into no-ops.
            if (disposing)
            {
                //释放注入实例
                IocMgr.Release(ImportInstall);

                Configuraction = null;
                ImportInstall = null;
            }

            _isDisposed = true;
        }

        private bool _isDisposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
