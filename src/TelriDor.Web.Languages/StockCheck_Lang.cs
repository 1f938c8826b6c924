/*
 * Holds the Chinese messages for changing a stock-take's status and for batch deleting stock-taken
 * bills, as const strings without placeholders.
 */
namespace TelriDor.Web.Languages
{
	public class StockCheck_Lang
	{
        /// <summary>
        ///修改盘点状态失败
        /// </summary>
        public const string StockCheck_ModifyStatus_Failure = "修改盘点状态失败";

        /// <summary>
        ///修改盘点状态成功
        /// </summary>
        public const string StockCheck_ModifyStatus_SUCCESS = "修改盘点状态成功";


        /// <summary>
        ///批量删除已盘点的单据
        /// </summary>
        public const string StockCheck_BatchDelete_Message= "批量删除已盘点的单据"; 


    }
}
