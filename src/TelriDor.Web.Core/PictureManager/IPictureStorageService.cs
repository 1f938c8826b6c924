/*
 * Stores a batch generically. Because IList<T> is invariant, the T parameter lets callers pass a
 * list of a PictureEntity subclass directly, and the call returns one wrapped result list.
 */
using System.Collections.Generic;

namespace TelriDor.Web.Core.PictureManager
{
    public interface IPictureStorageService
    {
        /// <summary>
        /// 批量存储图片
        /// </summary>
        /// <param name="entity">批量数据集合</param>
        ResultOutput<List<PictureStorageResult>> Save<T>(IList<T> entity) where T : PictureEntity;
    }
}
