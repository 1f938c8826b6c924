using System.Collections.Generic;

namespace TelriDor.Web.Core.UserParam
{
    /// <summary>
    /// 解析Gspx 参数
    /// </summary>
    public class ParseGspx_InParams
    {
        /// <summary>
        /// 获取或设置节点列表
        /// </summary>
        public IDictionary<string, string> NodeList { get; set; }

    }
}
