/*
 * Refreshes server caches on request. Refresh clears the currency and digit configuration caches
 * only when the matching RefreshCacheDto flags are set. It then always clears the financial
 * parameter cache and the period cache.
 */
using System;
using Galbenia.Web.Script;
using Ac.Core.Cache;
using Galbenia.Web.Ajax;

namespace Ac.Web.Ui.Pages.Sys.Other
{
    [NeedLogin]
    public class RefreshCache : Page
    {
        //在Load前初始化。
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// 刷新缓存数据
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<bool> Refresh(RefreshCacheDto par)
        {
            //清空货币缓存
            if (par.ClearCurrency)
            {
                CacheManager.InvalidCurrency();
            }
            if (par.ClearDigitConfigure)
            {
                CacheManager.InvalidDigitDigitConfiguration();
            }
            //清空财务选项数据
            CacheManager.InvalidFinancialParameter();
            //清空会计期间缓存
            CacheManager.InvalidPeriod(2);
            // The result is true whenever the invalidation calls return, whatever flags were
            // passed.
            return new ObjResult<bool>(true);
        }
    }

    /// <summary>
    /// 刷新缓存dto
    /// </summary>
    [Serializable]
    public class RefreshCacheDto
    {
        /// <summary>
        /// 清空货币缓存
        /// </summary>
        public bool ClearCurrency { get; set; }

        /// <summary>
        /// 清空数位设置缓存
        /// </summary>
        public bool ClearDigitConfigure { get; set; }
    }
}
