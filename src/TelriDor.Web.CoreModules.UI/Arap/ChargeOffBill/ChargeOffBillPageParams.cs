using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Arap.ChargeOffBill
{

    /// <summary>
    /// 参数类
    /// </summary>
    public class ChargeOffBillPageParams : BillPageBaseParams
    {
		/// <summary>
        /// 构造函数
        /// </summary>

		public ChargeOffBillPageParams()
        {

        }
		
    }		

}
