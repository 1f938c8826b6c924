using TelriDor.Web.Core.Billings;
using TelriDor.Web.BasicConfigModules.Application.Dto;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniWorkShop.Dtos;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniWorkShop.Dtos.Validation;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniWorkShop
{
    /// <summary>
    /// IIniWorkShopAppService
    /// </summary>
    public interface IIniWorkShopAppService
    {
        /// <summary>
        /// 保存期初数据
        /// </summary>
        BillResultOutput Save(IniWorkShopInput input,decimal rate);

        /// <summary>
        /// 载入单据
        /// </summary>
        IniWorkShopOutput LoadBill(int pid,int wid);
    }
}
