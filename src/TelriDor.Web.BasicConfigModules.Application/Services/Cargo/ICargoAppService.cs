using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Cargo;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Cargo
{
    /// <summary>
    /// Service contract for storage locations. The single-item calls take a bare id and return an
    /// int.
    /// </summary>
    public interface ICargoAppService
    {
        /// <summary>
        /// Saving returns an output object, while start, stop and delete return only an int.
        /// </summary>
        SaveCargoOutput SaveCargo(SaveCargoInput dto);
        /// <summary>
        /// 启用
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        int Start(int id);
        /// <summary>
        /// 停用
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        int Stop(int id);
        /// <summary>
        /// 删除货位
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        int Delete(int id);
        /// <summary>
        /// 货位编辑页删除货位
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        DeleteCargoOutput DeleteCargo(DeleteCargoInput dto);
        /// <summary>
        /// The parameter here is named data, where the other contracts use list.
        /// </summary>
        List<HashObject> DeleteAllCargo(HashObjectList data);
    }
}
