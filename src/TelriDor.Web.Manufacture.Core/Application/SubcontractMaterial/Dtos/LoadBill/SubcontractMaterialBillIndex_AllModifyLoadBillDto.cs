/*
 * Adds nothing to the index load DTO it extends, so it has the same serializable shape under a
 * separate type.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.LoadBill
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractMaterialBillIndex_AllModifyLoadBillDto : SubcontractMaterialBillIndex_LoadBillDto
    {
    }
}
