using TelriDor.Web.Core.Billings;
using TelriDor.Web.ReportModules.Stocks.AllotReceive;

namespace TelriDor.Web.Api.OtherParameterTask.ApiAllotReceive
{
    /// <summary>
    /// Receipt actions for stock transfer documents; each returns a BillResultOutput.
    /// </summary>
    public interface IApiAllotReceiveService
    {

        /// <summary>
        /// 批量接收方法
        /// </summary>
        /// <param name="billnumberids">待确认单据ids逗号分割</param>
        BillResultOutput DoBatchReceive(string billnumberids);

        /// <summary>
        /// 批量取消接收方法
        /// </summary>
        /// <param name="billnumberids">待确认单据ids逗号分割</param>
        BillResultOutput DoBatchReceiveCancel(string billnumberids);

        /// <summary>
        /// 接收方法
        /// </summary>
        /// <param name="input">待确认单据</param>
        /// <returns></returns>
        BillResultOutput DoReceive(ConfirmReceiveIndex input);

        /// <summary>
        /// 批量退回方法
        /// </summary>
        /// <param name="billnumberids">待确认单据ids逗号分割</param>
        BillResultOutput DoBatchRefund(string billnumberids);
    }
}
