/*
 * Holds the inputs for the merge-settings page: the MRP bill whose stored setting is read, a
 * view-only flag, and optional edited config data that replaces the stored row when HasDataSource
 * is true.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.MRPOperation.MRPConfig
{
    [Serializable]
    public class MRP_CombinePageParams : PageBaseParams
    {
        /// <summary>
        /// 是否仅是查看
        /// </summary>
        public bool IsView { get; set; }
        /// <summary>
        /// 是否是有编辑的数据源传入
        /// </summary>
        public bool HasDataSource { get; set; }
        /// <summary>
        /// 配置数据
        /// </summary>
        public IHashObject ConfigData { get; set; }
        /// <summary>
        /// MRP单据id
        /// </summary>
        public long billnumberid { get; set; }

    }
}
