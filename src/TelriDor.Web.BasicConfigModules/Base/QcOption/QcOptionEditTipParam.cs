using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.QcOption {
    /// <summary>
    /// 商品质检方案新增修改提示页面参数
    /// </summary>
    [Serializable]
    public class QcOptionEditTipParam : PageBaseParams {
        /// <summary>
        /// 修改成功数量
        /// </summary>
        public int SuccessCount { get; set; }
        /// <summary>
        /// 修改失败数量
        /// </summary>
        public int ErrorCount { get; set; }
        /// <summary>
        /// 失败的商品数据
        /// </summary>
        public HashObjectList ResultData { get; set; }
    }
}
