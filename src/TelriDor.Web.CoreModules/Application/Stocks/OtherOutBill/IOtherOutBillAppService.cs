/*
 * Declares the service contract for one kind of stock-out bill. It gathers the shared bill, save,
 * pass, auditing and license interfaces, binding each generic one to OtherOutBillInput, and adds a
 * loader and a RedWord call that returns a BillResultOutput.
 */
using TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill
{
    public interface IOtherOutBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<OtherOutBillInput>, ISaveBillProvider, IBillProvider, ILicenseIdentifier, IPassBillCoreAppProvider<OtherOutBillInput>, IPassBillProvider, IBillAuditingAppService<OtherOutBillInput>
    {
        /// <summary>
        /// Takes both a bill number id and an int bill type, so callers must pass the type along
        /// with the id.
        /// </summary>
        OtherOutBillOutput LoadBill(long billnumberid, int billType);
        /// <summary>
        /// 其他出库单反审
        /// </summary>
        /// <param name="skipconfirm">弹框提示时是否跳过弹框
        /// skipconfirm为true则跳过
        /// </param>
        BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);
    }
}
