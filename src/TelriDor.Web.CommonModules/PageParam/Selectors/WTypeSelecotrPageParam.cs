/*
 * Parameters for the product selector, serializable and built on PageBaseParams. The constructor
 * sets Include to 1 and IsSkipExactQuery to false; everything else keeps its type default. Mode is
 * derived from Filter. ProduceDate, ValidDate and GoodsNumber are strings that are not parsed
 * here.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 产品资料
    /// </summary>
    [System.Serializable]
    public class WTypeSelecotrPageParam : PageBaseParams
    {
        public WTypeSelecotrPageParam()
        {
            Include = 1;
            IsSkipExactQuery = false;
        }

        public bool IsSkipExactQuery { get; set; }

        public bool IsMult { get; set; }

        /// <summary>
        /// 请求的单据类型
        /// </summary>
        public BillType BillType { get; set; }

        public int SID { get; set; }

        public int Include { get; set; }

        public string ParId { get; set; }

        public string Filter { get; set; }

        /// <summary>
        /// Read-only: "FullNameOrUserCode" when Filter passes IsNotNullOrEmpty, else an empty
        /// string, recomputed on each read.
        /// </summary>
        public string Mode
        {
            get
            {
                return Filter.IsNotNullOrEmpty() ? "FullNameOrUserCode" : string.Empty;
            }
        }

        /// <summary>
        /// PID, WID, MUID and ItemID are ints that stay 0 when not supplied.
        /// </summary>
        public int PID { get; set; }


        public int WID { get; set; }

        /// <summary>
        /// 多规格计量单位
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 出厂日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 货品条码
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 显示余额为零的序列号或批号  1=隐藏，0=不隐藏
        /// </summary>
        public int ShowZero { get; set; }

        /// <summary>
        /// 是否列表
        /// </summary>
        public bool IsGrid { get; set; }

    }
}
