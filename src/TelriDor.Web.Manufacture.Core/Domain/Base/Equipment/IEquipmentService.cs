/*
 * Declares the equipment service: editing and deleting equipment, reading one item and its
 * user-defined fields as IHashObject, and batch deletion from a HashObjectList.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.Equipment
{
    /// <summary>
    /// Editing returns a string, batch deletion returns a list of HashObject, and deletion by type
    /// takes the type id as a string.
    /// </summary>
    public interface IEquipmentService : ITransientDependency
    {
        /// <summary>
        /// 编辑保存
        /// </summary>
        string EditEquipment(EquipmentDto dto);

        /// <summary>
        /// 显示主数据中明细的信息
        /// </summary>
        IHashObject GetEquipmentItem(int EquipmentID);

        /// <summary>
        /// 批量删除选中的Item
        /// </summary>
        List<HashObject> DeleteAllEquipment(HashObjectList data);

        /// <summary>
        /// 删除该类型下的设备
        /// </summary>
        void DeleteEquipment(string typeid);

        /// <summary>
        /// 根据设备编号查找对应的用户自定义
        /// </summary>
        IHashObject GetEquipmentUserDefine(int EquipmentID);
    }
}
