/*
 * One fee share on a bill body row, holding fee type, amount and internal settlement amount as
 * strings; BillBodyDataItem starts every row with an empty list of these.
 */
namespace TelriDor.VelraLia.Dto.Input.MainBill
{
    public class BodyShareFeeData
    {
        /// <summary>
        /// 费用类型ID
        /// </summary>
        public string FeeAID
        {
            get;
            set;
        }

        /// <summary>
        /// 费用金额
        /// </summary>
        public string FeeTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 内部结算费用金额
        /// </summary>
        public string NFeeTotal
        {
            get;
            set;
        }
    }
}
