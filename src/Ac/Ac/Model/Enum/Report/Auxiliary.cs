namespace Ac.Model.Enum.Report
{
    /// <summary>
    /// 报表公式的辅助核算类型 (Ac_Report_Formula_Auxiliary.AuxiliaryType): 1 往来单位, 2 部门,
    /// 3 职员, 4 商品, 5 项目, as the column's comment numbers them.
    /// </summary>
    public enum Auxiliary : byte
    {
        /// <summary>
        /// 往来单位
        /// </summary>
        Person = 1,
        /// <summary>
        /// 部门
        /// </summary>
        Department = 2,
        /// <summary>
        /// 职员
        /// </summary>
        ObjItem = 3,
        /// <summary>
        /// 商品
        /// </summary>
        Inventory = 4,
        /// <summary>
        /// 项目
        /// </summary>
        Project = 5
    }
}
