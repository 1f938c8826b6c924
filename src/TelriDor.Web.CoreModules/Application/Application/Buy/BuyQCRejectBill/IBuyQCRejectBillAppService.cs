/*
 * Covers QC reject bills: loading one by bill number id and type, building one from a QC bill
 * through a LoadBuyQCBillInputDto, a check before a buy order bill is generated, and batch
 * generation with save. Both the load and the QC-based build return a BuyQCRejectBillOutput, so
 * the two paths hand back the same shape.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill
{
    /// <summary>
    /// Its own members sit on top of IBillBaseAppService, ILicenseIdentifier and an
    /// ISaveBillAppProvider whose save input is BuyQCRejectBillInput.
    /// </summary>
    public interface IBuyQCRejectBillAppService : IBillBaseAppService, ISaveBillAppProvider<BuyQCRejectBillInput>, ILicenseIdentifier
    {
        /// <summary>
        /// 加载采购退货通知单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        BuyQCRejectBillOutput LoadBill(long billNumberID, BillType billtype);

        /// <summary>
        /// 加载采购退货通知单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BuyQCRejectBillOutput QCGenBuyQCRejectBill(LoadBuyQCBillInputDto input);

        /// <summary>
        /// 退货通知单批量生成采购退货入库单并保存
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        List<GenBillOutputPro> BatchBuyQCRejectBillGenerateSave(GenBuyQCRejectBillInput dtos);

        /// <summary>
        /// 生成采购退货单前检查
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        ResultOutput CheckGenBuyOrderBill(long billNumberID);
    }
}
