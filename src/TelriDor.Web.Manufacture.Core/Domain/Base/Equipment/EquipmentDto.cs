using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Manufacture.Core.Domain.Base.WorkGroup;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.Equipment
{
    /// <summary>
    /// Keys are lower-cased when serialized, so clients read fields such as equipmentid rather than
    /// EquipmentID.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class EquipmentDto
    {
        /// <summary>
        /// 1:设备1：设备分类
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// EquipmentID
        /// </summary>
        public int EquipmentID { get; set; }

        /// <summary>
        /// 多级ID 串
        /// </summary>
        public string TypeID { get; set; }

        /// <summary>
        /// 层级
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 父设备
        /// </summary>
        public string ParID { get; set; }

        /// <summary>
        /// 子设备数量
        /// </summary>
        public int SonCount { get; set; }

        /// <summary>
        /// 同级排序
        /// </summary>
        public int SonNum { get; set; }

        /// <summary>
        /// 设备编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 全称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 拼音码
        /// </summary>
        public string PyCode { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 操作员ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 导入类型:0设备分类导入;1设备导入
        /// </summary>
        public int ImportType { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateTime { get; set; }

        /// <summary>
        /// 停用
        /// </summary>
        public bool Deleted { get; set; }

        /// <summary>
        /// 设备状态
        /// </summary>
        public int? EquipmentStatusID { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string EquipmentStandard { get; set; }

        /// <summary>
        /// 类型 
        /// </summary>
        public string EquipmentType { get; set; }

        /// <summary>
        /// 位置
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// 设备分类
        /// </summary>
        public WorkGroupDefine CustomData { get; set; }

        /// <summary>
        /// 过保时间
        /// </summary>
        public DateTime? PassTime { get; set; }
    }
}
