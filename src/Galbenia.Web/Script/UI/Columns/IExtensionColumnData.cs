using System.Collections.Generic;

namespace Galbenia.Web.Script.UI.Columns
{
    /// <summary>
    /// A data source that adds columns to its grid at run time.
    /// </summary>
    public interface IExtensionColumnData
    {
        IList<ExtensionColumnEntity> Columns();
    }
}
