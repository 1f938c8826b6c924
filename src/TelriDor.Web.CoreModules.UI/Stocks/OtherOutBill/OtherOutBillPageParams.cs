/*
 * Parameters for the other-outbound bill page, adding nothing to BillPageBaseParams.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Stocks.OtherOutBill
{
    public class OtherOutBillPageParams : BillPageBaseParams   //普通出库单据params
    {
        /// <summary>
        /// 构造器
        /// </summary>
        public OtherOutBillPageParams()
        {
        }
    }
}
