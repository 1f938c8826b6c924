using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.QcOption.Dtos {
    /// <summary>
    /// 新增、修改商品质检参数
    /// </summary>
    [Serializable]
    public class QcOptionEditPageParams : PageBaseParams {
        /// <summary>
        /// 操作类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 质检方案ID
        /// </summary>
        public string PQSId { get; set; }
        /// <summary>
        /// 所属产品Id
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 商品列表Id
        /// </summary>
        public string PIDS { get; set; }
        /// <summary>
        /// 商品列表名称
        /// </summary>
        public string PFullNames { get; set; }
        /// <summary>
        /// 质检方案注释
        /// </summary>
        public string PQSComment { get; set; }
    }
}
