using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using System;
using System.Web;
using Newtonsoft.Json;

namespace TelriDor.Web.Manufacture.SelfMade.MRPOperation
{
    /// <summary>
    /// MRP计算单页面参数类
    /// </summary>
    [Serializable]
    public class MRPOperationBillPageParams : PageBaseParams
    {
        /// <summary>
        /// MRP单单号
        /// </summary>
        public string MRPBillCode { get; set; } = string.Empty;

        /// <summary>
        /// 计算批次
        /// </summary>
        public string ComputeBillCode { get; set; } = string.Empty;

        /// <summary>
        /// 完成属性（0,1,2）
        /// </summary>
        public int DoneProperty { get; set; } = 2;

        /// <summary>
        /// 停用属性（0,1,2）
        /// </summary>
        public int StopProperty { get; set; } = 2;

        /// <summary>
        /// 来源单据日期
        /// </summary>
        public string StartDate { get; set; }


        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 数量比较符0,1,2,3
        /// </summary>
        public int QtyStyle { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; } = 2;
    }
}
