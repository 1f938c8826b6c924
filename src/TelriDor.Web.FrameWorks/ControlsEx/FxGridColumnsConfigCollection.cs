using System.Collections.Generic;

namespace TelriDor.Web.FrameWorks.ControlsEx
{
    /// <summary>
    /// The column states a page gives its grid, one a column.
    /// </summary>
    public class FxGridColumnsConfigCollection : List<FxGridColumnsConfig>
    {
        public void Add(string dataField, DatafieldStatus requiredStatus, DatafieldStatus status)
        {
            Add(new FxGridColumnsConfig { DataField = dataField, RequiredStatus = requiredStatus, Status = status });
        }

        /// <summary>
        /// Sets one state of a column and leaves the other as the grid defines it.
        /// </summary>
        public void Add(string dataField, DatafieldStatus status)
        {
            Add(dataField, status, DatafieldStatus.Auto);
        }

        /// <summary>
        /// Shows or hides a column.
        /// </summary>
        public void AddVisible(string dataField, bool visible)
        {
            Add(dataField, visible ? DatafieldStatus.Visible : DatafieldStatus.Hidden);
        }
    }
}
