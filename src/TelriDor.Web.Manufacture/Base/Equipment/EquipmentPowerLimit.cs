using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.Base.Equipment
{
    /// <summary>
    /// 设备管理权限限制类
    /// </summary>
    public enum EquipmentPowerLimit
    {
        /// <summary>
        /// 设备权限查看权限
        /// </summary>
        [PowerAttribute("设备权限查看权限", false)]
        SeePage,

        /// <summary>
        /// 设备权限新增
        /// </summary>
        [PowerAttribute("设备权限新增", false)]
        Add,

        /// <summary>
        /// 设备权限修改
        /// </summary>
        [PowerAttribute("设备权限修改", false)]
        Modify,

        /// <summary>
        /// 设备权限分类
        /// </summary>
        [PowerAttribute("设备权限分类", false)]
        Classify,

        /// <summary>
        /// 设备权限停用
        /// </summary>
        [PowerAttribute("设备权限停用", false)]
        Stop,

        /// <summary>
        /// 设备权限删除
        /// </summary>
        [PowerAttribute("设备权限删除", false)]
        Delete,

        /// <summary>
        /// 设备权限打印
        /// </summary>
        [PowerAttribute("设备权限打印", false)]
        Print,

        /// <summary>
        /// 设备权限导入
        /// </summary>
        [PowerAttribute("设备权限导入", false)]
        Import,

        /// <summary>
        /// 设备权限导出
        /// </summary>
        [PowerAttribute("设备权限导出", false)]
        Export
    }

}
