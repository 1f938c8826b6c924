/*
 * Builds the decimal-digit precision dictionary by copying every entry of CacheDigit.Data under
 * the same key, with each value mapped to NumberDigitEntity.
 */
using Ac.Core.Cache;
using Ac.Model.System;
using Galbenia.Web.Script.UI.Columns;
using Galbenia.Web.Script.UI.Configurations;
using System;
using System.Collections.Generic;

namespace Ac.Web.Core.Sys.Config
{
    /// <summary>
    /// 自定义显示 小数位数精度配置
    /// </summary>
    public class NumberDigitConfiguration : INumberDigitConfiguration
    {
        /// <summary>
        /// 小数位数精度字段名列表
        /// </summary>
        /// <returns>IDictionary&lt;System.String, NumberDigitEntity&gt;.</returns>
        public IDictionary<string, NumberDigitEntity> TypeNameList()
        {
            // A new dictionary is created on each call, so callers receive this dictionary rather
            // than the cache collection itself.
            IDictionary<string, NumberDigitEntity> dto = new Dictionary<string, NumberDigitEntity>();

            foreach (var item in CacheDigit.Data)
            {
                dto.Add(item.Key, item.Value.Mapping<NumberDigitEntity>());
            }

            return dto;
        }
    }
}
