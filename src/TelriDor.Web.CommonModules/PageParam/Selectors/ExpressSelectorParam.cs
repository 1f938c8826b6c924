/*
 * Carries an express selector's filter and two switches. It has no constructor, so Filter starts
 * null and both switches start false.
 */
using TelriDor.Web.Core.Pages;

using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class ExpressSelectorParam : PageBaseParams
    {
        public string Filter { get; set; }
        /// <summary>
        /// 精确查找
        /// </summary>
        public bool IsSkipExactQuery { get; set; }
        /// <summary>
        /// 是否多选
        /// </summary>
        public bool IfMult { get; set; }
    }
}
