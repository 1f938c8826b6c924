namespace TelriDor.Web.FrameWorks.ControlsEx
{
    /// <summary>
    /// The states of one grid column: whether it must be filled, and how it shows.
    /// </summary>
    public class FxGridColumnsConfig
    {
        public string DataField { get; set; }

        public DatafieldStatus RequiredStatus { get; set; }

        public DatafieldStatus Status { get; set; }
    }
}
