using Galbenia.Dependency;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Common;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.Models;
using Galbenia.Web.Script;
using Newtonsoft.Json.Linq;
using TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    /// <summary>
    /// 过审单据批量处理
    /// </summary>
    public partial class PassVchBatch : TelriDor.Web.CoreModules.UI.Tools.AuditCheck.IPassVchBatch, TelriDor.Web.CoreModules.Application.Common.IPassVchBatch, ITransientDependency
    {
    }
}
