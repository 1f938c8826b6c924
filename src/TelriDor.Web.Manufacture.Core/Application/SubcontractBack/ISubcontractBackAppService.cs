/*
 * Declares the subcontract return bill service, built from the shared save, new, load, audit and
 * pass providers typed to its own save and load DTOs, plus two extra loaders.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.Save;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractBack
{
    public interface ISubcontractBackAppService
       : ISaveBillAppProvider<SubcontractBackBillIndex_SaveDto>,
        INewBillAppProvider<SubcontractBackBillIndex_LoadBillDto, LoadBillInputDto>,
        ILoadBillAppProvider<SubcontractBackBillIndex_LoadBillDto, LoadBillInputDto>,
        IAuditBillAppProvider<SubcontractBackBillIndex_SaveDto>, IPassBillAppProvider
    {
        /// <summary>
        /// Takes the bill and product ids as strings, along with an integer maxrelativeid and two
        /// string lists of existing products and materials.
        /// </summary>
        SubcontractBackBillIndex_LoadBillDto LoadReceiveBill(string billnumberids, string productids, int maxrelativeid, List<string> existproduct, List<string> existmaterial);

        /// <summary>
        /// Unlike the other loaders it returns a separate type,
        /// SubcontractBackBillIndex_AllModifyLoadBillDto, and picks the bill by id together with a
        /// BillType.
        /// </summary>
        SubcontractBackBillIndex_AllModifyLoadBillDto LoadAllModifyBill(long billnumberid, BillType billType);
    }
}
