namespace TelriDor.Web.FrameWorks.ControlsEx
{
    /// <summary>
    /// A page whose grid columns take states of their own (required, visible, read-only) from the
    /// page, given the grid's configuration parameters.
    /// </summary>
    public interface IGridConfigColumns
    {
        FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams);
    }
}
