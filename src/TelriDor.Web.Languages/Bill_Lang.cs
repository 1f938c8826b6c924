/*
 * Holds Chinese messages for an empty bill number and for batch updating or cancelling the
 * specified cost on sales returns, all as const strings without placeholders.
 */
namespace TelriDor.Web.Languages
{
	public class Bill_Lang
	{
		/// <summary>
		/// Has no placeholder, so it can be shown as it stands without string.Format.
		/// </summary>
		public const string BillnumberID_IS_NULL ="单据编号为空";

        /// <summary>
        ///数据不能为空
        /// </summary>
        public const string SaleBackCostUpdate_Batch_Update_NULL = "数据不能为空";

        /// <summary>
        ///批量更新指定成本完成
        /// </summary>
        public const string SaleBackCostUpdate_Batch_Update = "批量更新指定成本完成";

        /// <summary>
        ///取消指定成本成功!
        /// </summary>
        public const string SaleBackCostUpdate_Batch_Update_SUCCESS = "取消指定成本成功!";

        /// <summary>
        ///取消指定成本失败!
        /// </summary>
        public const string SaleBackCostUpdate_Batch_Update_ERROR = "取消指定成本失败!";

    }
}
