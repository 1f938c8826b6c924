using Galbenia.Core.Data.Filters;
using Galbenia.Core.Data.Sorts;
using TelriDor;
using TelriDor.Report.Core.Data.Grid;
using TelriDor.Web.Core.Data;
using TelriDor.Web.Core.Data.Data;
using TelriDor.Web.FrameWorks.GraspReport;
using TelriDor.Web.Modules.BaseModules.DAO;
using TelriDor.Web.Modules.BaseModules.DAO.BaseModule.Result;
using TelriDor.Web.CoreModules.Application.BillCenter.XslModelMaster.Base;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeMaterialReport.Detail
{
    /// <summary>
    /// Holds no members, so any call on it returns no report rows; the detail report gets an empty
    /// data source until members are added here.
    /// </summary>
    public class SelfMadeMaterialDetailDataProvider
    {


    }
}
