using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    /// <summary>
    /// 组装模板列表查询参数
    /// </summary>
    [Serializable]
    public class ProduceModelListPageParam : IPageParams
    {
        /// <summary>
        /// 模板名称
        /// </summary>
        public string modelname { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string propusercode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string propfullname { get; set; }
        /// <summary>
        /// 适用入库仓库
        /// </summary>
        public string kinids { get; set; }
        /// <summary>
        /// 适用出库仓库
        /// </summary>
        public string koutids { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string comment { get; set; }
        /// <summary>
        /// 模板状态
        /// </summary>
        public int drafttype { get; set; } = -1;

        /// <summary>
        /// 排序
        /// </summary>
        public string orderby { get; set; } = "";

    }
}
