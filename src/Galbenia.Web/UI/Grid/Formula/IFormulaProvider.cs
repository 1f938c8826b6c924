using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.UI.Grid.Formula
{
    /// <summary>
    /// The report formulas: whether a grid has any, and its rows with the formula columns added.
    /// </summary>
    public interface IFormulaProvider
    {
        bool IsExistForumla(string KeyId);

        DataTable GetReportFormulaData(DataTable source, string KeyID, Dictionary<string, ColumnDetail> columnData);
    }
}
