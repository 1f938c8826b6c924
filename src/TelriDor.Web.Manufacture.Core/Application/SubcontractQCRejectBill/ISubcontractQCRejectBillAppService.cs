/*
 * Declares the subcontract QC reject bill service: save support over IBillBaseAppService, loading
 * by id and BillType, creation from a QC bill, and batch generate-and-save.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill.Dtos;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill
{
    public interface ISubcontractQCRejectBillAppService:
        IBillBaseAppService,
        ISaveBillAppProvider<SubcontractQCRejectBillInput>
    {
        SubcontractQCRejectBillOutput LoadBill(long billNumberID, BillType billtype);

        SubcontractQCRejectBillOutput QCGenSubcontractQCRejectBill(LoadSubcontractQCBillInputDto input);
        /// <summary>
        /// A single input object carries the whole batch, and a list of GenBillOutputPro comes
        /// back.
        /// </summary>
        List<GenBillOutputPro> BatchSubcontractQCRejectBillGenerateSave(GenSubcontractQCRejectBillInput dtos);
    }
}
