using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.Base.WorkGroup
{
    /// <summary>
    /// 工作组权限限制类
    /// </summary>
    public enum WorkGroupPowerLimit
    {
        /// <summary>
        /// 工作组权限查看权限
        /// </summary>
        [PowerAttribute("工作组权限查看权限", false)]
        SeePage,

        /// <summary>
        /// 工作组权限新增
        /// </summary>
        [PowerAttribute("工作组权限新增", false)]
        Add,

        /// <summary>
        /// 工作组权限修改
        /// </summary>
        [PowerAttribute("工作组权限修改", false)]
        Modify,

        /// <summary>
        /// 工作组权限分类
        /// </summary>
        [PowerAttribute("工作组权限分类", false)]
        Classify,

        /// <summary>
        /// 工作组权限停用
        /// </summary>
        [PowerAttribute("工作组权限停用", false)]
        Stop,

        /// <summary>
        /// 工作组权限删除
        /// </summary>
        [PowerAttribute("工作组权限删除", false)]
        Delete,

        /// <summary>
        /// 工作组权限打印
        /// </summary>
        [PowerAttribute("工作组权限打印", false)]
        Print,

        /// <summary>
        /// 工作组权限导入
        /// </summary>
        [PowerAttribute("工作组权限导入", false)]
        Import,

        /// <summary>
        /// 工作组权限导出
        /// </summary>
        [PowerAttribute("工作组权限导出", false)]
        Export
    }

}
