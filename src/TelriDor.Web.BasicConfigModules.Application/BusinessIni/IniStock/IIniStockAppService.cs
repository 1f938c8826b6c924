/*
 * Declares the application service for opening stock. Save stores an IniStockInput with a decimal
 * rate and returns a bill result, and LoadBill returns the entry for a pid and kid.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BasicConfigModules.Application.Dto;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos.Validation;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock
{
    public interface IIniStockAppService 
    {
        /// <summary>
        /// 保存期初数据
        /// </summary>
        BillResultOutput Save(IniStockInput input,decimal rate);

        /// <summary>
        /// 载入单据
        /// </summary>
        IniStockOutput LoadBill(int pid,int kid);
    }
}
