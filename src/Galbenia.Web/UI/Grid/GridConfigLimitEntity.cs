using System;

namespace Galbenia.Web.UI.Grid
{
    /// <summary>
    /// What the current user may change in a grid's settings.
    /// </summary>
    [Serializable]
    public class GridConfigLimitEntity
    {
        public bool IsToggleVisible { get; set; }
        public bool IsReset { get; set; }
        public bool IsModifyCaption { get; set; }
        public bool IsReportFormul { get; set; }
        public bool IsFormula { get; set; }
        public int ReportFormulaVersion { get; set; }
    }
}
