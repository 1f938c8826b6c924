/*
 * Declares the service contract for one kind of stock-in bill. It gathers the shared bill, save,
 * pass, auditing and license interfaces, binding each generic one to OtherInBillInput, and adds a
 * loader and a RedWord call that returns a BillResultOutput.
 */
using TelriDor.Web.CoreModules.Application.Stocks.OtherInBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.CoreModules.Application.Stocks.OtherInBill
{
    public interface IOtherInBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<OtherInBillInput>, ISaveBillProvider, IBillProvider, ILicenseIdentifier, IPassBillCoreAppProvider<OtherInBillInput>, IPassBillProvider, IBillAuditingAppService<OtherInBillInput>
    {
        /// <summary>
        /// Takes both a bill number id and an int bill type, so callers must pass the type along
        /// with the id.
        /// </summary>
        OtherInBillOutput LoadBill(long billnumberid, int billType);
        /// <summary>
        /// 其他入库单反审
        /// </summary>
        /// <param name="skipconfirm">弹框提示时是否跳过弹框
        /// skipconfirm为true则跳过
        /// </param>
        BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);
    }
}
