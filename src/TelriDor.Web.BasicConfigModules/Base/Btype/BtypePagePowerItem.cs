/*
 * Defines the permission items for the customer list page and the supplier list page; each member
 * carries a PowerAttribute holding a Chinese label and false.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.Btype
{
    /// <summary>
    /// 客户列表
    /// </summary>
    public enum BtypePagePowerItemC
    {
        /// <summary>
        /// Members are numbered implicitly from 0 in declaration order, so SeePage is 0 and
        /// BatchModify is 10; inserting or reordering members changes the value of every member
        /// after that point.
        /// </summary>
        [PowerAttribute("客户档案查看权限", false)]
        SeePage,

        [PowerAttribute("客户档案新增", false)]
        Add,

        [PowerAttribute("客户档案修改", false)]
        Modify,

        [PowerAttribute("客户档案分类", false)]
        Classify,

        [PowerAttribute("客户档案停用", false)]
        Stop,

        [PowerAttribute("客户档案删除", false)]
        Delete,

        [PowerAttribute("客户档案打印", false)]
        Print,

        [PowerAttribute("客户档案导入", false)]
        Import,

        [PowerAttribute("客户档案导出", false)]
        Export,

        [PowerAttribute("客户档案自由项", false)]
        FreeItem,
        [PowerAttribute("客户档案批量修改", false)]
        BatchModify
    }

    /// <summary>
    /// 供应商列表
    /// </summary>
    public enum BtypePagePowerItemS
    {
        /// <summary>
        /// Uses the same member names in the same order as the customer enum, so each name maps to
        /// the same integer in both enums.
        /// </summary>
        [PowerAttribute("供货商档案查看权限", false)]
        SeePage,

        [PowerAttribute("供货商档案新增", false)]
        Add,

        [PowerAttribute("供货商档案修改", false)]
        Modify,

        [PowerAttribute("供货商档案分类", false)]
        Classify,

        [PowerAttribute("供货商档案停用", false)]
        Stop,

        [PowerAttribute("供货商档案删除", false)]
        Delete,

        [PowerAttribute("供货商档案打印", false)]
        Print,

        [PowerAttribute("供货商档案导入", false)]
        Import,

        [PowerAttribute("供货商档案导出", false)]
        Export,

        [PowerAttribute("供货商案自由项", false)]
        FreeItem,
        [PowerAttribute("供货商档案批量修改", false)]
        BatchModify
    }
}
