namespace TelriDor.Web.Models
{
    /// <summary>
    /// 特殊处理类型
    /// </summary>
    public enum UserDefineWithSelectorType
    {
        /// <summary>
        /// 员工
        /// </summary>
        [EnumDescription("Bas_Employee", "eid")]
        Employee = 4,

        /// <summary>
        /// 商品
        /// </summary>
        [EnumDescription("Bas_Ptype", "pid")]
        Ptype = 5,

        /// <summary>
        /// 往来单位
        /// </summary>
        [EnumDescription("Bas_Btype", "bid")]
        Btype = 6,

        /// <summary>
        /// 部门
        /// </summary>
        [EnumDescription("bas_Department", "did")]
        Department = 7,

        /// <summary>
        /// 仓库
        /// </summary>
        [EnumDescription("bas_Stock", "kid")]
        Stock = 8,

        /// <summary>
        /// 商品类别
        /// </summary>
        [EnumDescription("bas_Stype", "sid")]
        Stype = 9
    }
}
