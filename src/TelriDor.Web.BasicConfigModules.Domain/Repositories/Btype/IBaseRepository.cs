using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Btype;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Btype
{ 
    /// <summary>
    /// 往来单位Base数据仓储接口
    /// </summary>
    public interface IBaseRepository<TEntity>
    where TEntity : IEntity
    {
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns></returns>
        int Insert(TEntity entity);
         /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        bool Update(TEntity entity);
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool Delete(int id);
    }
}
