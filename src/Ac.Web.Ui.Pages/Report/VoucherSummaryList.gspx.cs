/*
 * Voucher summary report page. Initialize sets database and memory query conditions, a query
 * scheme named after this class, and permission flags in the client context. GetReportData returns
 * the summary built by the resolved service, wrapped in ObjResult.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Configuration;
using Galbenia.Web.Script;
using System;
using Ac.Core;
using Ac.Model;
using Ac.Model.Enum.Report;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Ac.Model.System.Print;
using Ac.IBusiness.Report.Ledger;
using Ac.Web.Core;
using Models;
using SqlSugar;
namespace Ac.Web.Ui.Pages.Report
{
    /// <summary>
    /// 总账报表》凭证汇总表
    /// </summary>
    [NeedLogin]
    public class VoucherSummaryList : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            //配置查询条件
            Context.SetQueryConditionDataSource(SourceType.Db | SourceType.Memory);

            //配置查询方案
            Context.SetQuerySchemeDataSource(this.GetType().Name);

            //打印权限
            Context["Report_VoucherSummary_Print"] = UserPermission.Report_VoucherSummary_Print;

            //导出权限
            Context["Report_VoucherSummary_Export"] = UserPermission.Report_VoucherSummary_Export;

            // Also publishes the subsidiary ledger query permission, alongside this report's own
            // print and export flags, whose keys lack the Limit_ prefix.
            Context["Limit_Report_SubsidiaryLedgers_Query"] = UserPermission.Limit_Report_SubsidiaryLedgers_Query;
        }

        [WebMethod]
        public ObjResult<VoucherSummaryReportDto> GetReportData(VoucherSummaryListQueryParams par)
        {
            // The parameters pass through as received, with no Sid defaulting.
            VoucherSummaryReportDto reportDto = IocManager.Resolve<IVoucherSummaryListService>().GetReportData(par);

            return new ObjResult<VoucherSummaryReportDto>(reportDto);
        }

    }
}
