using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.WorkGroup
{
    /// <summary>
    /// Serializable so the provider that holds these parameters can be stored between paging
    /// requests.
    /// </summary>
    [Serializable]
    public class WorkGroupPageParam : PageBaseParams
    {
        public bool isline { get; set; }
        /// <summary>
        /// 页面Id
        /// </summary>
        public string PageId { get; set; }
        /// <summary>
        /// 唯一标识符
        /// </summary>
        public int WorkGroupId { get; set; }
        /// <summary>
        /// 类别编码
        /// </summary>
        public int Type { get; set; }
        /// <summary>
		/// 父类编码
		/// </summary>
		public string ParID { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 暗码
        /// </summary>
        public string PyCode { get; set; }
        /// <summary>
        /// 简称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 停用标识
        /// </summary>
        public int Deleted { get; set; } = -1;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        public bool ShowPath { get; set; }
        public string Eid { get; set; }
    }
}
