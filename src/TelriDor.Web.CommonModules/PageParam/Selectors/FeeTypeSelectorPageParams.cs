/*
 * Adds to ATypeSelecotrPageParam a list of hash objects for category search and a draft flag held
 * as an int, not a bool.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class FeeTypeSelectorPageParams : ATypeSelecotrPageParam
    {
        /// <summary>
        /// 综合检索类别对象
        /// </summary>
        public List<HashObject> ATypeInfo { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public int Draft { get; set; }
    }
}
