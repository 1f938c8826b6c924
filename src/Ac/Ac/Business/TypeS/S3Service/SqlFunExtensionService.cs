using Ac.IBusiness.S3Service;
using Ac.Business.TypeS.Extension;
using Ac.Model.S3.Enum;

namespace Ac.Business.TypeS.S3Service
{
    /// <summary>
    /// sql方法拓展
    /// </summary>
    public class SqlFunExtensionService : ISqlFunExtensionService
    {
        /// <summary>
        /// BATCH_版本 单位组合表权限过滤
        /// </summary>
        /// <param name="baseInfoTypeId">基础资料表ID列表</param>
        /// <param name="columnName">需要过滤的列名</param>
        /// <param name="type">基础资料类型</param>
        /// <param name="isFilteringId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public string PermissionFiltering(string baseInfoTypeId, string columnName, BaseInfoType type, bool isFilteringId = true, int userId = 0)
        {
            // Passes straight through to the static SqlFunExtension so the filter can be reached
            // through the injected interface.
            return SqlFunExtension.PermissionFiltering(baseInfoTypeId, columnName, type, isFilteringId, userId);
        }

        /// <summary>
        /// BATCH_版本 单位组合表权限过滤
        /// </summary>
        /// <param name="baseInfoTypeId">基础资料表ID列表</param>
        /// <param name="columnName">需要过滤的列名</param>
        /// <param name="queryAsZero">当不选择基础资料时是否查询为0数量的行，true：不查询，false：查询</param>
        /// <param name="type">基础资料类型</param>
        /// <param name="isFilteringId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public string PermissionFiltering(string baseInfoTypeId, string columnName, bool queryAsZero, BaseInfoType type, bool isFilteringId = true, int userId = 0)
        {
            // Same as the overload above, with queryAsZero deciding whether rows for zero quantity
            // are queried when no base record is chosen.
            return SqlFunExtension.PermissionFiltering(baseInfoTypeId, columnName, queryAsZero, type, isFilteringId, userId);
        }

        /// <summary>
        /// BATCH_版本 权限过滤,品牌商品/商店笔数资料
        /// </summary>
        /// <param name="baseInfoTypeId"></param>
        /// <param name="columnName">商品ID列名</param>
        /// <param name="isFilteringId"></param>
        /// <returns></returns>
        public string PermissionFilteringBrand(string baseInfoTypeId, string columnName, bool isFilteringId = true)
        {
            // Brand filtering goes through a separate helper and takes no user Id or base record
            // type.
            return SqlFunExtension.PermissionFilteringBrand(baseInfoTypeId, columnName, isFilteringId);
        }
    }
}
