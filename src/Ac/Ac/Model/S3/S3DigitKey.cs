using Ac.Model.S3;

namespace Ac.Model.S3
{
    /// <summary>
    /// 固定Key
    /// </summary>
    public sealed class S3DigitKey
    {
        /// <summary>
        /// 数量
        /// </summary>
        public const string Qty = "Qty";

        /// <summary>
        /// 单价
        /// </summary>
        public const string Price = "Price";

        /// <summary>
        /// 原币金额
        /// </summary>
        public const string Total = "Total";

        /// <summary>
        /// 优惠总金额（经息类单据改为滑息）
        /// </summary>
        public const string Discount = "Discount";

        /// <summary>
        /// 税额
        /// </summary>
        public const string Tax = "Tax";

        /// <summary>
        /// 汇率
        /// </summary>
        public const string ExchangeRate = "ExchangeRate";

        /// <summary>
        /// 百分比
        /// </summary>
        public const string Percentage = "Percentage";
    }
}
