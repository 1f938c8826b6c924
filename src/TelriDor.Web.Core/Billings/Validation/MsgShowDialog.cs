namespace TelriDor.Web.Core.Billings.Validation
{
    /// <summary>
    /// Default is zero, so an unset value shows no dialog.
    /// </summary>
    public enum MsgShowDialog
    {
        /// <summary>
        /// 不显示
        /// </summary>
        Default = 0,

        /// <summary>
        /// 飘动
        /// </summary>
        Tips = 1,

        /// <summary>
        /// 弹框
        /// </summary>
        Alert = 2
    }

    /// <summary>
    /// GridView的名称表列
    /// </summary>
    public enum GridIDList
    {
        /// <summary>
        /// 默认GridView名称
        /// </summary>
        Grid = 0,

        /// <summary>
        /// 进入的GridView的名称
        /// </summary>
        GridIn,

        /// <summary>
        /// 出去的GridView
        /// </summary>
        GridOut,

        /// <summary>
        /// 产出的GridView
        /// </summary>
        GridProduct,

        /// <summary>
        /// 材料的GridView
        /// </summary>
        GridMaterial,

        /// <summary>
        /// 替代料的GridView
        /// </summary>
        GridSubstitute,

        /// <summary>
        /// 其它的GridView
        /// </summary>
        /// <remarks>制造工序流程</remarks>
        GridProcedureFlow,

        /// <summary>
        /// 费用的GridView（分摊费用单的费用合计列表）
        /// </summary>
        // numbers not shown by the project
        FeeDetails = 3800,

        // numbers not shown by the project: the manufacture bills' grids, whose ID is the lower-cased name (ManufactureValidationResultExtesions)
        Product = 3950,
        Meterial = 3951,
        Base = 3952,
        ProcedureFlow = 3953
    }
}
