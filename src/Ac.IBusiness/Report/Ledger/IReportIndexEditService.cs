/*
 * Contract with two Save overloads, one for profit statement index rows and one for balance sheet
 * index rows.
 */
using Ac.Model;
using Ac.Model.Report.Template;
using System.Collections.Generic;

namespace Ac.IBusiness.Report.Ledger
{
    public interface IReportIndexEditService
    {
        ObjResult<bool> Save(List<Ac_Report_Profit_Statement_Index_Db> parList);

        ObjResult<bool> Save(List<Ac_Report_Balance_Sheet_Index_Db> parList);
    }
}
