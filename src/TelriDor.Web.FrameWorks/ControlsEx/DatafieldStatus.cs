namespace TelriDor.Web.FrameWorks.ControlsEx
{
    /// <summary>
    /// A grid column's state; Auto leaves it as the grid defines it.
    /// </summary>
    public enum DatafieldStatus
    {
        // numbers not shown by the project
        Auto = 0,
        Visible = 1,

        #region Arap, Credence, Expense
        // numbers not shown by the project
        Hidden = 2700,
        ReadOnly = 2701,
        Editable = 2702,
        Required = 2703
        #endregion
    }
}
