using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.QcOption;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.QcOption
{
    /// <summary>
    /// 质检选项业务
    /// </summary>
    public interface IQcOptionDomainService
    {
        /// <summary>
        /// 质检选项表更新
        /// </summary>
        /// <param name="entity">质检选项实体</param>
        void SaveQcOption(Dictionary<string, List<TB_Bas_QcOption_Entity>> entity, IDbContext context);

        /// <summary>
        /// 质检选项删除
        /// </summary>
        /// <param name="entites">质检选项实体</param>
        /// <returns></returns>
        bool Delete(DeleteQcOptionEntity entites);
    }
}
