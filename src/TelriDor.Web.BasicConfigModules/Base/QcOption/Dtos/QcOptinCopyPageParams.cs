using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.QcOption.Dtos {
    /// <summary>
    /// 商品质检方案复制页面参数
    /// </summary>
    [Serializable]
    public class QcOptinCopyPageParams : PageBaseParams {
        /// <summary>
        /// 质检方案ID
        /// </summary>
        public string PQSId { get; set; }
        /// <summary>
        /// 产品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string PFullName { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string PUserCode { get; set; }
    }
}
