using System;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A user's settings of one grid (column order, widths, visibility, page size...), by name.
    /// </summary>
    [Serializable]
    public class GridConfigData : HashObject
    {
    }
}
