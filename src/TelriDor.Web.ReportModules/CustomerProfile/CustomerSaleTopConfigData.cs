using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
    /// <summary>
    /// 客户画像销售商品TOP图形配置信息数据交互类
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CustomerSaleTopConfigData
    {
        /// <summary>
        /// 图形格式
        /// </summary>
        public Int32 ChartStyle { get; set; }

        /// <summary>
        /// TOP数量
        /// 0 前五
        /// 1 前十
        /// 2 前十五
        /// 3 前二十
        /// </summary>
        public Int32 SearchType { get; set; }

        /// <summary>
        /// 排序方式
        /// 0 金额降序
        /// 1 税额降序
        /// 2 数量降序
        /// 3 毛利降序
        /// 4 未税金额降序
        /// </summary>
        public Int32 SearchRule { get; set; }
        /// <summary>
        /// 经办人ID
        /// </summary>
        public Int32 EID { get; set; }
        /// <summary>
        /// 不显示的图形下标
        /// </summary>
        public String NotChartSelect { get; set; } = "";
    }
}
