using TelriDor.Web.BasicConfigModules.Domain.Model.Cargo;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using Galbenia.Web.Script;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Cargo
{
    /// <summary>
    /// 货币类型领域服务 接口
    /// </summary>
    public interface ICargoDomainService
    {
        /// <summary>
        /// 新增货币类型
        /// </summary>
        /// <param name="entity">待保存的货币数据</param>
        /// <returns></returns>
        int SaveCargo(CargoTypeEntity entity);
        /// <summary>
        /// 启用
        /// </summary>
        /// <param name="id">货币类型id</param>
        /// <returns></returns>
        int Start(int id);
        /// <summary>
        /// 停用
        /// </summary>
        /// <param name="id">货币类型id</param>
        /// <returns></returns>
        int Stop(int id);
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id">货币类型id</param>
        /// <returns></returns>
        int Delete(int id);
        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="entites">包含删除id的列表</param>
        /// <returns></returns>
        int DeleteAll(List<DeleteEntity> entites);
        /// <summary>
        /// 删除货币类型
        /// </summary>
        /// <param name="data">待删除数据</param>
        /// <returns></returns>
        List<HashObject> DeleteAllCargo(HashObjectList data);
    }
}
