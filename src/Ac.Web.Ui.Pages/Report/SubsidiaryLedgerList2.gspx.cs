/*
 * Subsidiary ledger report page and its grid data source. Initialize sets up the client context:
 * query conditions from database and memory, in-memory grid columns, the subsidiary ledger query
 * scheme, the print and export flags, and a grid data source built without parameters. The web
 * methods replace a zero Sid with the logged-in ledger's Sid. They then fetch the account list or
 * batch print data from the resolved V2 service and wrap the result in ObjResult. The data
 * source's DoQuery follows the same Sid rule.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Configuration;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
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
	/// 总账报表》科目明细表
	/// </summary>
	[NeedLogin]
	public class SubsidiaryLedgerListV2 : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            //配置查询条件
            Context.SetQueryConditionDataSource(SourceType.Db | SourceType.Memory);

            // 配置表格列数据
            Context.SetGridColumnDataSource(SourceType.Memory);

            //配置查询方案
            Context.SetQuerySchemeDataSource(QuerySchemeType.SubsidiaryLedger);

            //打印权限
            Context["Limit_Report_SubsidiaryLedgers_Print"] = UserPermission.Limit_Report_SubsidiaryLedgers_Print;

            //导出权限
            Context["Limit_Report_SubsidiaryLedgers_Export"] = UserPermission.Limit_Report_SubsidiaryLedgers_Export;

            // 设置表格数据源
            Context["GridDataSource"] = new SubsidiaryLedgerListV2MemoryDataSource(null);
        }

        [WebMethod]
        public ObjResult<List<SubsidiaryLedgerListAtypeDto>> GetAccountList(SubsidiaryLedgerListQueryParams par)
        {
            par.Sid = par.Sid == 0 ? LoginUserInfo.Sid : par.Sid;

            List<SubsidiaryLedgerListAtypeDto> list= IocManager.Resolve<ISubsidiaryLedgerListServiceV2>().GetAccountList(par);

            return new ObjResult<List<SubsidiaryLedgerListAtypeDto>>(list);

        }

        [WebMethod]
        public ObjResult<PrintResultDto> GetBatchPrintData(SubsidiaryLedgerListQueryParams par, SubsidiaryLedgerListAtypeDto[] atypeArray)
        {
            // 设置核算账簿SID
            par.Sid = par.Sid == 0 ? LoginUserInfo.Sid : par.Sid;

            PrintResultDto reslut = IocManager.Resolve<ISubsidiaryLedgerListServiceV2>().Print(par, atypeArray);

            return new ObjResult<PrintResultDto>(reslut);
        }
    }


    [Serializable]
	public class SubsidiaryLedgerListV2MemoryDataSource : DbPagerDataSource<SubsidiaryLedgerListQueryParams>
	{
		public SubsidiaryLedgerListV2MemoryDataSource(SubsidiaryLedgerListQueryParams par)
			: base()
		{
			queryParams = par;
		}

		/// <summary>
		/// Returns an empty table when parameters are missing or the user lacks the subsidiary
		/// ledger query permission. Otherwise it converts the service's page list into a DataTable.
		/// </summary>
		protected override DataTable DoQuery()
		{
			if (queryParams == null)
				return new DataTable();
			if (!UserPermission.Limit_Report_SubsidiaryLedgers_Query)
				return new DataTable();

			queryParams.Sid = queryParams.Sid == 0 ? LoginUserInfo.Sid : queryParams.Sid;
            List<SubsidiaryLedgerListDto> resultList = IocManager.Resolve<ISubsidiaryLedgerListServiceV2>().GetPageList(queryParams);
			return resultList.ToDataTable();
		}

	}
}
