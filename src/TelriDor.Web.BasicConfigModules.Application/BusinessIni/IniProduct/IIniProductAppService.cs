/*
 * Declares the application service for opening product data. Save stores an IniProductInput with a
 * decimal rate and returns a bill result, and LoadBill returns the entry for a pid and wid.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BasicConfigModules.Application.Dto;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniProduct.Dtos;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniProduct.Dtos.Validation;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniProduct
{
    public interface IIniProductAppService
    {

        /// <summary>
        /// 保存期初数据
        /// </summary>
        BillResultOutput Save(IniProductInput input,decimal rate);

        /// <summary>
        /// 载入单据
        /// </summary>
        IniProductOutput LoadBill(int pid,int wid);

       
    }
}
