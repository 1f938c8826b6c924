/*
 * Declares the application service for opening subcontract material. Save stores an
 * IniSubcontractMaterialInput with a decimal rate and returns a bill result, and LoadBill returns
 * the entry matching a pid and bid.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BasicConfigModules.Application.Dto;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniSubcontractMaterial.Dtos;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniSubcontractMaterial.Dtos.Validation;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniSubcontractMaterial
{
    public interface IIniSubcontractMaterialAppService
    {
        /// <summary>
        /// 保存期初数据
        /// </summary>
        BillResultOutput Save(IniSubcontractMaterialInput input,decimal rate);

        /// <summary>
        /// 载入单据
        /// </summary>
         IniSubcontractMaterialOutput LoadBill(int pid, int bid);
    }
}
