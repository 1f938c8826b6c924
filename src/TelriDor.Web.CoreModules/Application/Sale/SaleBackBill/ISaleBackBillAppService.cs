/*
 * Contract for the sale return bill service, adding single loading, reversal, batch printing and
 * loading of a modification bill for its audit page to the shared contracts.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill.Dtos;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleBackBill
{
    /// <summary>
    /// The base list, split across lines, holds the same four contracts the retail services use,
    /// each typed on SaleBackBillInput.
    /// </summary>
    public interface ISaleBackBillAppService : IBillBaseAppService
        , ISaveBillCoreAppProvider<SaleBackBillInput>
        , IPassBillCoreAppProvider<SaleBackBillInput>
        , IBillAuditingAppService<SaleBackBillInput>
    {
        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="billNumberID">单据 id</param>
        /// <returns></returns>
        SaleBackBillOutput LoadBill(long billNumberID);

        /// <summary>
        /// 冲红操作
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <returns></returns>
        BillResultOutput RedWord(CommonModules.PageParam.Selectors.BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);

        /// <summary>
        /// Takes a BillNumberIdDto naming the bills and returns SaleBackBillOutput items, the type
        /// LoadBill and LoadAllModifyBill also return.
        /// </summary>
        List<SaleBackBillOutput> BacthPrintBill(BillNumberIdDto dtos);

        /// <summary>
        /// 获取修改单信息，用于修改单审核页面载入
        /// </summary>
        /// <param name="billnumberID">单据 id</param>
        /// <returns></returns>
        SaleBackBillOutput LoadAllModifyBill(long billnumberID);
    }
}
