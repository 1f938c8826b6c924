namespace TelriDor.Web.FrameWorks.ControlsEx
{
    /// <summary>
    /// The grid's configuration parameters.
    /// </summary>
    public class FxGridConfigParams
    {
        /// <summary>
        /// The grid's configuration (module) ID.
        /// </summary>
        public string ConfigID { get; set; }
    }
}
