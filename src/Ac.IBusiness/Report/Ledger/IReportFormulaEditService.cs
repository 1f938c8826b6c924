/*
 * Contract that saves one report item with its atype formula rows and auxiliary formula rows in a
 * single call.
 */
using Ac.Model;
using Ac.Model.Report.Template;
using System.Collections.Generic;

namespace Ac.IBusiness.Report.Ledger
{
    public interface IReportFormulaEditService
    {
        ObjResult<object> Save(ReportItemDto indexData, List<Ac_Report_Formula_Dto> atypeData, List<Ac_Report_Formula_Auxiliary_Dto> auxiliaryData);
    }
}
