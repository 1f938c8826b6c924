using TelriDor.Web.BasicConfigModules.Base.PtypeItem.Dtos;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeItem.Services
{
    /// <summary>
    /// Item types are deleted by an int id, while single items are deleted by a string id.
    /// </summary>
    public interface IPtypeItemService
    {
        /// <summary>
        /// 增加自由项类型
        /// </summary>
        bool InsertPtypeItemType(PtypeItemTypeDto dto);

        /// <summary>
        /// 删除自由项类型
        /// </summary>
        bool DeletePtypeItemType(int itemtypeid);

        /// <summary>
        /// 删除一个自由项
        /// </summary>
        /// <param name="itemid"></param>
        /// <returns></returns>
        int DeletePtypeItem(string itemid);

        /// <summary>
        /// 插入单个自由项
        /// </summary>
        string InsertPtypeItem(PtypeItemDto dto);

        /// <summary>
        /// 修改单个自由项
        /// </summary>
        string UpdatePtypeItem(PtypeItemDto dto);

        /// <summary>
        /// 插入自由项
        /// </summary>
        bool InsertPtypeCombinedItem(List<PtypeItemDto> dto);
    }
}
