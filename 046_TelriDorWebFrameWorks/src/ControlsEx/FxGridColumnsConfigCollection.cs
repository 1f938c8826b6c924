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
    }
}
