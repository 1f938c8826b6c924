/*
 * Declares the subcontract receive bill service and a flags enum of reference options. The service
 * joins the shared save, new, load, audit and pass providers over its own DTOs. It adds loaders
 * from task and QC bills, batch print, an all-modify loader, and single and batch generation.
 */
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    /// <summary>
    /// Each option has its own bit (1, 2, 4, 8), so options combine with bitwise OR; for example,
    /// InvoiceRefer | CompleteRefer is 5, and 5 &amp; BackBillRefer is 0, so that option is not
    /// set.
    /// </summary>
    [Flags]
    public enum BillReferOption
    {
        /// <summary>
        /// 参照应收单
        /// </summary>
        InvoiceRefer = 1,
        /// <summary>
        /// 参照应收单核价
        /// </summary>
        InvoicePtypeRefer = 2,
        /// <summary>
        /// 参照完工报告
        /// </summary>
        CompleteRefer = 4,
        /// <summary>
        /// 参照关联入库退货
        /// </summary>
        BackBillRefer = 8
    }

    public interface ISubcontractReceiveAppService
        : ISaveBillAppProvider<SubcontractReceiveBillIndex_SaveDto>,
        INewBillAppProvider<SubcontractReceiveBillIndex_LoadBillDto,LoadBillInputDto>,
        ILoadBillAppProvider<SubcontractReceiveBillIndex_LoadBillDto,LoadBillInputDto>,
        IAuditBillAppProvider<SubcontractReceiveBillIndex_SaveDto>, IPassBillAppProvider
    {
        /// <summary>
        /// The task loader takes the bill, order and detail ids, each as a string.
        /// </summary>
        SubcontractReceiveBillIndex_LoadBillDto LoadTaskBill(string billnumberID, string orderID, string ProductDetailID);

        /// <summary>
        /// maxRelativeId defaults to 0 when the caller omits it.
        /// </summary>
        SubcontractReceiveBillIndex_LoadBillDto LoadQCBill(string billnumberID, string ProductDetailID, int maxRelativeId=0);

        SubcontractReceiveBillIndex_LoadBillDto QCGenReceiveBill(string billnumberID, string ProductDetailID);

        /// <summary>
        /// Returns a list of load DTOs for the ids carried in BillNumberIdDto.
        /// </summary>
        List<SubcontractReceiveBillIndex_LoadBillDto> BacthPrintBill(BillNumberIdDto dtos);

        /// <summary>
        /// Returns the separate AllModify DTO type, choosing the bill by id and BillType.
        /// </summary>
        SubcontractReceiveBillIndex_AllModifyLoadBillDto LoadAllModifyBill(long billnumberid, BillType billType);

        SubcontractReceiveBillIndex_LoadBillDto GenSubcontractReceiveBill(long billnumberID);

        /// <summary>
        /// Batch generate-and-save takes one input object and returns a list of GenBillOutputPro,
        /// as the QC reject service does.
        /// </summary>
        List<GenBillOutputPro> BatchSubcontractReceiveBillGenerateSave(GenSubcontractReceiveBillInput dtos);
    }
}
