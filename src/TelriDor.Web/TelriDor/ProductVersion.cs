/*
 * Supplies product identity and version facts for IProductVersion. The constructor fixes ProductID
 * from TelriDorConditional and a release time string, and VersionText and Version return fixed
 * values. ProdcutClassify looks up a per-tenant value by first resolving the company's database
 * name through the injected factory, then reading the SysData entry from cacheManager for that
 * database, company and tenant. It returns -1 whenever either step finds nothing.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.Caches;

namespace TelriDor
{
    public class ProductVersion : IProductVersion
    {
        public ICacheDefineManager cacheManager;

        private readonly IDbContextFactory factory;
        private readonly ITelriDorSession session;
        /// <summary>
        /// Defaults to NullLogger.Instance, so the error call in ProdcutClassify works even when no
        /// logger is assigned.
        /// </summary>
        public ILogger logger { get; set; } = NullLogger.Instance;

        public ProductVersion(ICacheDefineManager cacheManager, IDbContextFactory factory, ITelriDorSession session)
        {
            this.cacheManager = cacheManager;
            this.ProductID = TelriDorConditional.ProductID;
            this.ReleaseTime = "2024.10.22";
            this.factory = factory;
            this.session = session;
        }

        /// <summary>
        /// 系统产品ID
        /// </summary>
        /// <value>The product identifier.</value>
        public int ProductID { get; private set; }

        /// <summary>
        /// 当前版本的发布时间
        /// </summary>
        public string ReleaseTime { get; private set; }

        /// <summary>
        /// 获取指定账套下的产品类型
        /// </summary>
        /// <returns>产品的类型，-1-找不到版本信息</returns>
        public int ProdcutClassify(int tenantID, long companyID)
        {
            var connectionEntity = factory.GetTeantDBName(tenantID, companyID);
            // A blank database name ends the lookup with -1 before the cache is consulted.
            if (connectionEntity.DBName.IsNullOrWhiteSpace())
            {
                return -1;
            }
            var key = ClientCacheKeyItems.SysData.ToString();
            var cacheItem = cacheManager.GetData(key, connectionEntity.DBName, companyID, tenantID, 0);
            if (cacheItem == null)
            {
                logger.Error($"执行{nameof(ProductVersion)}.{nameof(ProdcutClassify)}时未获取到版本信息");
                return -1;
            }

            // The cache entry is cast to CacheDataResult<object> and its Data to IHashObject, so
            // any other stored type throws InvalidCastException. A missing prodcutclassify key
            // gives -1.
            return ((IHashObject)((CacheDataResult<object>)cacheItem).Data).GetValue("prodcutclassify", -1);
        }

        /// <summary>
        /// 产品信息-这里配置产品是哪个产品，以及当前版本是内测、调试、测试、正式等
        /// </summary>
        public VersionTagText VersionText()
        {
            return new VersionTagText(TelriDorConditional.VersionTag, TelriDorConditional.VersionTagText());
        }
        /// <summary>
        /// 当前版本
        /// </summary>
        public string Version()
        {
            return "7.0.0.0";
        }
    }
}
