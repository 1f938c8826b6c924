/*
 * Declares the subcontract material return service, composed like the material issue service from
 * the shared bill providers over its own save and load DTOs.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.Save;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack
{
    public interface ISubcontractMaterialBackAppService
    : ISaveBillAppProvider<SubcontractMaterialBackBillIndex_SaveDto>,
     ILoadBillAppProvider<SubcontractMaterialBackBillIndex_LoadBillDto, LoadBillInputDto>,
     INewBillAppProvider<SubcontractMaterialBackBillIndex_LoadBillDto, LoadBillInputDto>,
     IAuditBillAppProvider<SubcontractMaterialBackBillIndex_SaveDto>, IPassBillAppProvider
    {
        /// <summary>
        /// Has the same shape as the material issue loader: a string source id, an int bill type
        /// and the detail ids as one string.
        /// </summary>
        SubcontractMaterialBackBillIndex_LoadBillDto LoadTaskBill(string billnumberID, int BillType, string DetailIDs);

        /// <summary>
        /// Generates a return bill from a single long bill id and yields the same load DTO that the
        /// loaders produce.
        /// </summary>
        SubcontractMaterialBackBillIndex_LoadBillDto GenSubcontractMaterialBackBill(long billnumberID);
    }
}
