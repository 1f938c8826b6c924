/*
 * Declares the subcontract material issue service: the common save, load, new, audit and pass
 * providers over its own DTOs, plus loaders from task bills and a generator.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.Save;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial
{
    public interface ISubcontractMaterialAppService
        : ISaveBillAppProvider<SubcontractMaterialBillIndex_SaveDto>,
        ILoadBillAppProvider<SubcontractMaterialBillIndex_LoadBillDto, LoadBillInputDto>,
        INewBillAppProvider<SubcontractMaterialBillIndex_LoadBillDto, LoadBillInputDto>,
        IAuditBillAppProvider<SubcontractMaterialBillIndex_SaveDto>, IPassBillAppProvider
    {
        /// <summary>
        /// The source bill id and detail ids arrive as strings, and the bill type here is a plain
        /// int, not the BillType enum that LoadAllModifyBill takes.
        /// </summary>
        SubcontractMaterialBillIndex_LoadBillDto LoadTaskBill(string billnumberID, int BillType, string DetailID);

        /// <summary>
        /// Returns the separate AllModify DTO type for the bill chosen by its id and BillType.
        /// </summary>
        SubcontractMaterialBillIndex_AllModifyLoadBillDto LoadAllModifyBill(long billnumberid, BillType billType);

        /// <summary>
        /// 物料生成  结算比例 
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        SubcontractMaterialBillIndex_LoadBillDto GenSubcontractMaterialBill(long billnumberID);
    }
}
