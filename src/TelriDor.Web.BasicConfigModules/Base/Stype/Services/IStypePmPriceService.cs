/*
 * Internal Stype price contract: unit names as one string or as a DataTable filtered by page
 * parameters, product unit info from a change-unit DTO, and record deletion by sid returning int.
 */
using TelriDor.Web.BasicConfigModules.Base.Stype.Dtos;
using Galbenia.Web.Script;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.Services
{
    internal interface IStypePmPriceService
    {
        string GetAllUnitsName();
        DataTable GetUnitsName(IHashObject pageparms);
        DataTable GetPtypeInfoUnits(StypePmPriceChangUnitDto dto);

        /// <summary>
        /// 删除代销商品信息记录
        /// </summary>
        /// <param name="sid">记录主键id</param>
        /// <returns></returns>
        int DeletePriceInfo(int sid);
    }
}
